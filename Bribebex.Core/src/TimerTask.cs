using System;

namespace Bribebex.Core {
    /// <summary>
    /// Only holds data. Nothing shown here runs Action, reads Time, or sets IsExpired, and no unit
    /// is defined for Time.
    /// </summary>
    public class TimerTask {
        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>
        /// The action.
        /// </value>
        public Action Action { get; set; }

        /// <summary>
        /// Gets or sets the time.
        /// </summary>
        /// <value>
        /// The time.
        /// </value>
        public int Time { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expired.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is expired; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpired { get; set; }
    }
}
