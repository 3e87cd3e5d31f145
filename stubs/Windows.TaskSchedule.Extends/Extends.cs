// Stand-in for the extension library of the Windows.TaskSchedule scheduler service, which no
// package registry serves. It holds only what the jobs use: the job contract and the logger base.
using NLog;

namespace Windows.TaskSchedule.Extends
{
    /// <summary>
    /// A scheduled job: the scheduler creates the class by its type name and calls <see cref="Excute"/>.
    /// </summary>
    public interface IJob
    {
        /// <summary>
        /// Runs the job once.
        /// </summary>
        void Excute();
    }

    /// <summary>
    /// Base of the jobs: gives each job a logger named after its class.
    /// </summary>
    public abstract class DefaultLogger
    {
        /// <summary>
        /// Gets the job's logger.
        /// </summary>
        protected Logger Logger { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultLogger"/> class.
        /// </summary>
        protected DefaultLogger()
        {
            Logger = LogManager.GetLogger(GetType().FullName);
        }
    }
}
