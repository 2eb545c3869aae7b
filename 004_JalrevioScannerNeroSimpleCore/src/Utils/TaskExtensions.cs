using System;
using System.Threading.Tasks;

namespace Jalrevio.Scanner.NeroSimple.Core.Utils
{
    public static class TaskExtensions
    {
        /// <summary>
        /// async void lets a caller start the task without awaiting it; the exception filter means
        /// that without onException, a fault escapes and goes to the synchronisation context
        /// unhandled.
        /// </summary>
        public static async void SafeFireAndForget(this Task task,
                                        bool returnToCallingContext,
                                        Action<Exception> onException = null)
        {
            try
            {
                // With false the continuation and onException may run on a thread-pool thread
                // instead of the caller's context.
                await task.ConfigureAwait(returnToCallingContext);
            }
            // if the provided action is not null, catch and 
            // pass the thrown exception
            catch (Exception ex) when (onException != null)
            {
                onException(ex);
            }
        }
    }
}
