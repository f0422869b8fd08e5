internal partial class TrainingSchedule
{
    internal partial class ScheduleEntry
    {
        /// <summary>
        /// Its EventKind; bdh tests a dqh mode against the squad's flags.
        /// </summary>
        internal EventKind Mode;
    }
}
