/// <summary>
/// The rub mini-game scene; this build holds only the sounds a substance can make when rubbed.
/// </summary>
public class RubScene
{
    public enum RubSfxType
    {
        Dry
    }
}
