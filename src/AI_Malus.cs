/// <summary>
/// An obstacle on the track; it covers iCellSize cells of a lane and stands iCellHeight high.
/// </summary>
public class AI_Malus : AI_GameElement
{
    public int iCellSize = 1;
    public int iCellHeight = 1;
}
