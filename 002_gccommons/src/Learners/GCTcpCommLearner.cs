/*
 * Learns IR codes through a GC unit's serial connector, using two TCP connections. The command
 * connection from TcpLearner, on port 4998, reads the version and sets the chosen connector to
 * 9600 baud, no flow control, no parity; a second connection to that connector's own port then
 * carries learned codes. StartLearn runs one background reader that rebuilds each code with
 * CodeFactory and hands it to the callback while Learning is set. Connect must come before
 * StartLearn and getModuleNum, which rely on the connections and the device it stores.
 */
using System;
using gc_commons.Devices;
using System.Net.Sockets;
using System.Threading;
using gc_commons;
using System.Threading.Tasks;
using static gc_commons.Learners.Learner;

namespace gc_commons.Learners
{
    public class GCTcpCommLearner : TcpLearner
    {

        public const int TCP_SERIAL_PORT_1 = 4999; // GC Connect SERIAL1:1
        public const int TCP_SERIAL_PORT_2 = 5000; // GC Connect SERIAL1:2

        private GCConnect tcpSerialConn = new GCConnect();
        private bool Learning;
        private Task reader;
        private int learnerPort = TCP_SERIAL_PORT_1;

        /// <summary>
        /// Defaults to connector 1, so learned codes are read on port 4999.
        /// </summary>
        public GCTcpCommLearner() : base(){
            tcpSerialConn.Timeout = 0;
        }


        /// <summary>
        /// Only 1 or 2 is accepted: 2 selects port 5000, and any other value throws
        /// ArgumentException before anything connects.
        /// </summary>
        public GCTcpCommLearner(int serialConnector) {
            tcpSerialConn.Timeout = 0;

            if (serialConnector == 1) learnerPort = TCP_SERIAL_PORT_1;
            else if (serialConnector == 2) learnerPort = TCP_SERIAL_PORT_2;
            else throw (new ArgumentException("Serial Connector must be 1 or 2.  Value found: " + serialConnector));
        }

        public override bool Connect(Device connectTo)
        {
            ConnectedTo = connectTo;
            // The ping sits outside the try, so an unreachable unit throws TimeoutException to the
            // caller, while a timeout during the connects below returns false instead.
            if (!PingDevice(connectTo)) throw (new System.TimeoutException());
            try
            {
                if (!tcpConn.ConnectTcp(ConnectedTo.Address, TCP_PORT)) return false;

                Thread.Sleep(500);
                // Keeps the text between "version,0," and the next carriage return, or null if
                // either marker is missing; e.g. "version,0,1.2\r" gives "1.2".
                Version = trimResponseBetween(tcpConn.RunCommand("getversion\r", "version"), "version,0,", "\r");

                // The connector is configured over the command connection before its port is
                // opened, with a half-second pause on either side.
                toSerial();
                Thread.Sleep(500);
                if (!tcpSerialConn.ConnectTcp(ConnectedTo.Address, learnerPort)) return false;
            }
            catch (System.TimeoutException)
            {
                return false;
            }
            return true;
        }

        public int getModuleNum() {
            // Reads ConnectedTo, so it needs a prior Connect; DeviceID "06" gives 2, any other id
            // gives 4.
            if (ConnectedTo.DeviceID == "06") return 2;
            return 4;
        }

        private bool toSerial() {
            // The connector that the learner reads: 1:1 on port 4999, 1:2 on port 5000.
            string connector = learnerPort == TCP_SERIAL_PORT_2 ? "1:2" : "1:1";
            var response = tcpConn.RunCommand("set_SERIAL," + connector + ",9600,FLOW_NONE,PARITY_NO\r");
            if (!response.Contains("SERIAL," + connector + ",9600,FLOW_NONE,PARITY_NO")) return false;

            return true;
        }
        public override bool Disconnect()
        {
            tcpSerialConn.DisconnectTcp();
            tcpConn.DisconnectTcp();
            // After this, getModuleNum needs a fresh Connect.
            ConnectedTo = null;

            return true;
        }

        public override void StopLearn()
        {
            Learning = false;
        }

        public override bool StartLearn(Callback callback)
        {
            // Stored before the reuse check, so a reader still running picks up the new callback
            // with its next code.
            CodeLearnCallback = callback;
            

            Learning = true;
            // A reader still waiting from before StopLearn reads on, so no second one shares the
            // connection with it.
            if (reader != null && !reader.IsCompleted) return true;
            reader = Task.Factory.StartNew(() =>
            {
                while (Learning)
                {
                    var res = tcpSerialConn.WaitForResponseWith("GC-IRL", "GC-IRE");
                    // Checked again after the wait, so a code arriving after StopLearn is dropped
                    // rather than reported.
                    if (Learning) CodeLearnCallback(NormalizeCode(res));
                }
            });
            return true;
        }

        private string NormalizeCode(string learnedCode)
        {
            return CodeFactory.BuildFromGCCompressedFormat(learnedCode).ToStringGC();
        }
    }
}
