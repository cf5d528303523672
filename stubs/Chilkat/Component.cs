// Stand-in for the Chilkat .NET library: the purchase check that every Chilkat class shares.
namespace Chilkat
{
    /// <summary>
    /// UnlockComponent is the library's purchase check. No code unlocks it: every code is refused,
    /// and while locked every other member fails with LastErrorText saying why. Only the tests'
    /// own call to Unlock (internal, seen by the test assembly alone) opens it.
    /// </summary>
    public abstract class Component
    {
        internal static bool Unlocked;

        internal static void Unlock()
        {
            Unlocked = true;
        }

        public string LastErrorText { get; protected set; } = string.Empty;

        public bool LastMethodSuccess { get; protected set; }

        public bool UnlockComponent(string unlockCode)
        {
            return Check();
        }

        /// <summary>
        /// Called first by every member: false, with the reason in LastErrorText, while locked.
        /// </summary>
        protected bool Check()
        {
            LastMethodSuccess = Unlocked;
            LastErrorText = Unlocked ? string.Empty : "ChilkatLog:\n  Component is not unlocked: no purchased unlock code was given.\n";
            return Unlocked;
        }

        /// <summary>
        /// Records a failure and returns false.
        /// </summary>
        protected bool Fail(string message)
        {
            LastMethodSuccess = false;
            LastErrorText = "ChilkatLog:\n  " + message + "\n";
            return false;
        }
    }
}
