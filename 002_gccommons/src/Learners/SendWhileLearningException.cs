/*
 * Thrown by the learners' SendIR while learning is on; its Message is always the fixed text below.
 */
using System;

namespace gc_commons.Learners
{
    public class SendWhileLearningException : Exception
    {
        public override string Message
        {
            get
            {
                return "IR Learning must be stopped before sending an IR Code.";
            }
        }
    }
}
