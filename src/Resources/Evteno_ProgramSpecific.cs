namespace Resources
{
    /// <summary>
    /// Snapshot actions of the VMware snapshot step and the user property keys and messages of
    /// the goto step.
    /// </summary>
    internal static class Evteno_ProgramSpecific
    {
        // Snapshot actions (task attribute esxSnapshotAction, compared lower case)
        internal const string snapshotStatusTake = "take";
        internal const string snapshotStatusDelete = "delete";
        internal const string snapshotStatusConsolidate = "consolidate";

        // User property keys of the goto step: a new goto removes the entry under GotoLabel before
        // it adds GotoLabelActivated, so both name the one entry
        internal const string GotoLabel = "gotoLabelActivated";
        internal const string GotoLabelActivated = "gotoLabelActivated";

        internal const string GotoLabelReached = "Goto: the following steps are skipped until the label '";
        internal const string GotoTheLabelIsntBack = "' is reached; a label before this step is not searched.";
    }
}
