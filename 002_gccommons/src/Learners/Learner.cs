/*
 * Common base of the learners: a subclass connects to a device, StartLearn then reports each
 * learned code as a string through Callback until StopLearn, and Disconnect ends the session, with
 * ConnectedTo and CodeLearnCallback holding that state.
 */
using gc_commons.Devices;
using System;
using System.Linq;

namespace gc_commons.Learners
{
    public abstract class Learner
    {
        protected Device ConnectedTo;
        protected Callback CodeLearnCallback;

        public string Version { get; set; }
        public string Device { get; set; }
        public int ModuleNum { get; set; }

          
        public abstract bool Connect(Device device);

        public abstract bool Disconnect();

        public abstract bool StartLearn(Callback callback);

        public abstract void StopLearn();

        public delegate void Callback(string code);

        /// <summary>
        /// Returns the text between the first start and the next end after it, or null if either is
        /// missing; e.g. ("a,x,1\r", "x,", "\r") gives "1".
        /// </summary>
        protected string trimResponseBetween(string response, string start, string end)
        {
            if (response.Contains(start))
            {
                int startIndex = response.IndexOf(start) + start.Length;
                response = response.Substring(startIndex);
                if (response.Contains(end)) return response.Substring(0, response.IndexOf(end));
                else return null; // they gave us a response, but it is flawed
            }
            else return null; // they didn't give us a response
        }
    }
}
