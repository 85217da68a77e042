/// <summary>
/// Float value holder; like SafeInt, the operators return new instances.
/// </summary>
public class SafeFloat
{
    public SafeFloat(float value)
    {
        Value = value;
    }

    public float Value { get; set; }

    public static SafeFloat operator +(SafeFloat a, SafeFloat b) { return new SafeFloat(a.Value + b.Value); }
    public static SafeFloat operator -(SafeFloat a, SafeFloat b) { return new SafeFloat(a.Value - b.Value); }

    public override string ToString()
    {
        return Value.ToString();
    }
}
