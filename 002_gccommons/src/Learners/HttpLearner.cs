/*
 * Learner over HTTP whose learning members report failure: Connect, Disconnect and StartLearn
 * return false and StopLearn does nothing. SendIR throws SendWhileLearningException when Learning
 * is set and otherwise returns an empty string.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace gc_commons.Learners
{
    public class HttpLearner : Learner
    {
        private HttpListener listener;
        private bool Learning;


        public HttpLearner() { }

        public string SendIR(string command)
        {
            if (Learning) throw (new SendWhileLearningException());
            return "";
        }

        /// <summary>
        /// Sends one ping with a 5000 ms timeout; true only when the reply status is Success, false
        /// when Ping throws PingException.
        /// </summary>
        protected static bool PingDevice(Devices.Device toPing)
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

        public void setConnection()
        {

        }

        public override bool Connect(Devices.Device connectTo)
        {
            return false;
        }

        public override bool Disconnect()
        {
            return false;
        }



        public override void StopLearn()
        {
        }

        public override bool StartLearn(Callback callback)
        {
            return false;
        }
        private string NormalizeCode(string learnedCode)
        {
            return "";
        }
    }
}
