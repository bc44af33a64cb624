/*
 * Holds one static lock object and one running flag shared process-wide.
 */
namespace Ralsavel.eDeklaracje.Scheduler
{
    public class LockObject
    {
        public static object __syncLock = new object();
        public static bool __runing = false;
    }

}
