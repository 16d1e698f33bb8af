// Stand-in for the script IDE's state manager: the IDE is designing, recording or replaying a script.
namespace IXVEVO.LR.VuGen.State
{
    public enum VugenState { Design, Recording, Replaying }

    public static class VugenStateManager
    {
        public static VugenState State { get; set; } = VugenState.Design;

        public static bool StateIsDesign { get { return State == VugenState.Design; } }
    }
}
