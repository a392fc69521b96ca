/// <summary>
/// A coin or a nono on the track, worth iBonusValue.
/// </summary>
public class AI_Bonus : AI_GameElement
{
    public AdditionnalCollection.eBonusType bonusType;
    public int iBonusValue = 1;
}
