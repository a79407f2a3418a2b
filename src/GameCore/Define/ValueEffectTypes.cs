namespace GameCore.Define
{
    // Trait effect codes read from the Characteristic table as bytes. No code names a value.

    public enum ValueEffectTrigger : byte
    {
    }

    public enum ValueChangedEffectParam : byte
    {
    }

    public enum ValueEffectTarget : byte
    {
    }
}
