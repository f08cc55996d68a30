/*
 * Learns IR codes over one TCP command connection to port 4998 of a GC unit. Connect pings,
 * connects and stores the raw replies to getversion and getdevices. StartLearn sends get_IRL and,
 * unless the reply reports the learner unavailable, starts a task that waits for replies holding
 * "sendir," and passes each on, cut to begin at that marker. StopLearn clears Learning and sends
 * stop_IRL on the same connection.
 */
using System;
using gc_commons.Devices;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using gc_commons;

namespace gc_commons.Learners
{
    public class TcpLearner : Learner
    {
        protected GCConnect tcpConn;
        public const int TCP_PORT = 4998; // for all Tcp Connections

        private bool Learning;

        public TcpLearner()
        {
            tcpConn = new GCConnect();
        }
        public string SendIR(string command)
        {
            // Throws while Learning is set, since the reader task is then waiting on tcpConn.
            if (Learning) throw (new SendWhileLearningException());
            return tcpConn.RunCommand(command);
        }

        protected static bool PingDevice(Device toPing)
        {
            Ping p;
            try
            {
                p = new Ping();
                return p.Send(toPing.Address, 5000).Status == IPStatus.Success;
            }
            catch (PingException e)
            {
                return false;
            }

        }

        /// <summary>
        /// Replaces the connection every later call uses; call it before Connect, which sets its
        /// timeout and opens it.
        /// </summary>
        public void setConnection(GCConnect conn)
        {
            tcpConn = conn;
        }

        public override bool Connect(Device connectTo)
        {
            // An unreachable unit throws TimeoutException before ConnectedTo is set.
            if (!PingDevice(connectTo)) throw( new System.TimeoutException());
            ConnectedTo = connectTo;
            tcpConn.Timeout = 0;

            bool connected = tcpConn.ConnectTcp(ConnectedTo.Address, TCP_PORT);
            // Replies are stored whole, without the trimming GCTcpCommLearner applies.
            Version = tcpConn.RunCommand("getversion\r");
            Device = tcpConn.RunCommand("getdevices\r");
            return connected;
        }

        public override bool Disconnect()
        {
            tcpConn.DisconnectTcp();
            return true;
        }

        public override void StopLearn()
        {
            Learning = false;
            tcpConn.RunCommand("stop_IRL\r");
        }

        public override bool StartLearn(Callback callback)
        {
            CodeLearnCallback = callback;
            // Learning starts on any reply not holding "IR Learner Unavailable".
            if (tcpConn.RunCommand("get_IRL\r", "IR.Learner", "IR Learner").Contains("IR Learner Unavailable")==false)
            {
                Learning = true;

                Task.Factory.StartNew(() =>
                {

                    while (Learning)
                    {

                        var res = tcpConn.WaitForResponseWith("sendir,");
                        if (Learning) CodeLearnCallback(NormalizeCode(res));
                    }
                });
                return true;
            }
            return false;
        }

        private string NormalizeCode(string learnedCode)
        {
            // Drops everything before the last "sendir,"; e.g. "x\rsendir,1:1,..." becomes
            // "sendir,1:1,...".
            return learnedCode.Remove(0, learnedCode.LastIndexOf("sendir,"));
        }
    }
}
