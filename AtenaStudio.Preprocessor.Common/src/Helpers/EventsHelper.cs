using System.Windows;
using System.Windows.Threading;

namespace AtenaStudio.Preprocessor.Helpers
{
    /// <summary>
    /// Lets the WPF dispatcher process queued work synchronously, in the style of a DoEvents call.
    /// </summary>
    public static class EventsHelper
    {
        // convert exit frame to factory delegate
        static DispatcherOperationCallback _exitFrameCallback = new DispatcherOperationCallback(ExitFrame);
        /// <summary>
        /// Queued at the requested priority, so it runs only after the pending work at that
        /// priority or higher, and then ends the nested frame.
        /// </summary>
        private static object ExitFrame(object state)
        {
            DispatcherFrame frame = state as DispatcherFrame;

            // stop the frame
            frame.Continue = false;

            return null;
        }

        /// <summary>
        /// Normal priority, so lower-priority work such as rendering or input may still be waiting
        /// afterwards.
        /// </summary>
        public static void DoEvents()
        {
            DoEvents(DispatcherPriority.Normal);
        }

        /// <summary>
        /// DoEvents with priority
        /// </summary>
        /// <param name="priority">priority</param>
        public static void DoEvents(DispatcherPriority priority)
        {
            // frame end the frame
            DispatcherFrame frame = new DispatcherFrame();

            // the dispatcher call back
            DispatcherOperation dispatchOperation = null;

            //use the dispatcher and end the frame 
            dispatchOperation = Dispatcher.CurrentDispatcher.BeginInvoke(
                                                                            priority,
                                                                            _exitFrameCallback,
                                                                            frame
                                                                        );

            // dispatch tasks until the frame is stopped
            Dispatcher.PushFrame(frame);

            // if the operation was not completed
            if (dispatchOperation.Status != DispatcherOperationStatus.Completed)
            {
                // abort it
                dispatchOperation.Abort();
            }
        }
    }
}
