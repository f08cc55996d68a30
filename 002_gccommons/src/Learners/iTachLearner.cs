/*
 * An iTach uses TcpLearner unchanged: port 4998 and sendir-based learning.
 */
namespace gc_commons.Learners
{
    public class iTachLearner : TcpLearner
    {
    }
}
