/*
 * Holds the form's captions and messages as settable text properties, kept in the one shared
 * instance that BaseConfig<CT>.Current gives.
 */
namespace Obsalin
{
    /// <summary>
    /// The texts the form shows, reached through BaseConfig&lt;CT&gt;.Current.
    /// </summary>
    public class CT
    {
        public string SelectListBeforeStart { get; set; } = "Tick a list in Save to before you start.";
        public string Starting { get; set; } = "Starting";
        /// <summary>
        /// The tests type this text into the limit box as the limit.
        /// </summary>
        public string WaitingValue { get; set; } = "No limit";
        public string Process { get; set; } = "Process";
        public string Stop { get; set; } = "Stop";
        public string GetDetail { get; set; } = "Reading details";
        public string DuplicateData { get; set; } = "already in the results, skipped";
        /// <summary>
        /// Has one {0} placeholder, filled by string.Format.
        /// </summary>
        public string Completed { get; set; } = "{0} has finished.";
    }
}
