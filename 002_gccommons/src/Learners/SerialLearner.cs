/*
 * Learns IR codes from a learner on a serial port. Connect opens the port named by the device
 * Address at 9600 baud, 8 data bits, one stop bit, then sends "gv" and "id" and keeps their
 * replies as Version and Device. StartLearn sends "e4" and starts a background task that joins
 * incoming text, cuts it at line breaks and passes each line starting with GC-IRL or GC-IRE
 * through CodeFactory to the callback. StopLearn clears Learning, which ends both the task and the
 * polling loops in GetResponse.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace gc_commons.Learners
{
    public class SerialLearner : Learner
    {
        private bool Learning;
        private SerialPort ComPort;
        private char[] delims = new char[2]{ '\r', '\n' };

        
        public SerialLearner() { }
        private bool InitializeComPort(string port, int baud)
        {
            ComPort = new SerialPort();
            ComPort.PortName = port;
            ComPort.BaudRate = baud;
            ComPort.Parity = Parity.None;
            ComPort.StopBits = StopBits.One;
            ComPort.DataBits = 8;
            ComPort.Handshake = Handshake.None;
            ComPort.RtsEnable = true;
            ComPort.ReadBufferSize = 4096;
            ComPort.WriteBufferSize = 4096;
            // Open throws when the port cannot be opened; Connect catches that and returns false.
            ComPort.Open();
            return ComPort.IsOpen;
        }

        public override bool Connect(Devices.Device connectTo)
        {
            bool connected = false;
            ConnectedTo = connectTo;
            try
            {
                connected = InitializeComPort(connectTo.Address, 9600);
            }
            catch (Exception)
            {
                return false;
            }

            // auto peek for version and device ID
            ComPort.Write("gv\r\n");
            // Learning is still false here, so each GetResponse loop runs once and the stored
            // reply is whatever arrived within about 200 ms, whether or not it holds the token.
            Version = GetResponse("ver,");
            ComPort.Write("id\r\n");
            Device = GetResponse("device,");


            return connected;
        }

        public override bool Disconnect()
        {
            // Clears Learning first so the background task leaves its loop on its next pass.
            StopLearn();
            ComPort.Close();
            return true;
        }

        private string GetResponse(string matchToken)
        {
            // While learning, reads are repeated every 100 ms until one holds matchToken.
            string response;
            do
            {
                Thread.Sleep(100);
                response = GetResponse();
            } while (Learning && !response.Contains(matchToken));
            return response;
        }

        private string GetResponse()
        {
            // While learning, polls ReadExisting every 100 ms until text arrives; with Learning
            // off it returns after one read, possibly empty.
            string response;
            do
            {
                response = ComPort.ReadExisting();
                Thread.Sleep(100);
            } while (Learning && response.Length <= 0);
            return response;
        }


        public override void StopLearn()
        {
            this.Learning = false;
        }

        public override bool StartLearn(Callback callback)
        {
            this.CodeLearnCallback = callback;
            try
            {
                // Written before Learning is set, so a failed write returns false with learning
                // still off.
                ComPort.Write("e4\r\n");
            }
            catch (Exception)
            {
                return false;
            }

            Learning = true;
            Task.Factory.StartNew(() =>
            {
                string response = "";
                while (Learning)
                {
                    // Appends, so a code split across reads is joined before the line check.
                    response += GetResponse();
                    if (Learning)
                    {
                        if ((response.Contains("\r") == true || response.Contains("\n") == true))
                        {
                            // What follows the last line break is the start of the next code.
                            string next = response.Substring(response.LastIndexOfAny(delims) + 1);
                            response = response.Substring(0, response.Length - next.Length);
                            // LastIndexOf of 0 means the marker appears only at the very start;
                            // e.g. "GC-IRL...\r\nGC-I" keeps "GC-IRL...\r\n" as the code and
                            // carries "GC-I" over as next.
                            if (response.LastIndexOf("GC-IRL") == 0 || response.LastIndexOf("GC-IRE") == 0)
                            {
                                CodeLearnCallback(NormalizeCode(response));
                            }
                            response = next;
                        }
                    }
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
