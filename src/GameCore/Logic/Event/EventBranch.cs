/*
 * Immutable value pairing a branch ID with a menu message. default(EventBranch) holds ID 0 and a
 * null message.
 */
namespace GameCore.Logic.Event
{
    public struct EventBranch
    {
        public readonly int BranchID;
        public readonly string MenuMessage;

        public EventBranch(int branchID, string menuMessage)
        {
            BranchID = branchID;
            MenuMessage = menuMessage;
        }
    }
}
