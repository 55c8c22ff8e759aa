/// <summary>
/// Parses activity types case-insensitively: "move" or "MOVE" gives MOVE, anything else NONE; CLEAR
/// is never returned.
/// </summary>
public class ActivityEnum
{
    public enum TYPE
    {
        MOVE,
        CLEAR,
        NONE
    }

    public static TYPE ParseType(string type)
    {
        switch (type.ToLower())
        {
            case "move":
                return TYPE.MOVE;
            default:
                return TYPE.NONE;
        }
    }
}
