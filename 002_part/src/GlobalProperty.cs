/// <summary>
/// Static, process-wide flags and a game id; CourseTest sets LoadComplete true after its 0.3-second
/// delay.
/// </summary>
public class GlobalProperty
{
    public static bool LoadComplete;
    public static bool isSGMDraging;
    public static bool isSGMCourse;
    public static bool isEnableInput = true;
    public static bool isItemBackToToolBar = true;
    public static bool isEnableMMD = true;
    
    public static int CurGameId = 1;
} 
