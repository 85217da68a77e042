/// <summary>
/// Int value holder. The operators return new instances, so a property setter that replaces the
/// whole object (as Master's totals do) sees the change.
/// </summary>
public class SafeInt
{
    public SafeInt(int value)
    {
        Value = value;
    }

    public int Value { get; set; }

    public static SafeInt operator +(SafeInt a, SafeInt b) { return new SafeInt(a.Value + b.Value); }
    public static SafeInt operator +(SafeInt a, int b) { return new SafeInt(a.Value + b); }
    public static SafeInt operator -(SafeInt a, SafeInt b) { return new SafeInt(a.Value - b.Value); }
    public static SafeInt operator -(SafeInt a, int b) { return new SafeInt(a.Value - b); }
    public static SafeInt operator ++(SafeInt a) { return new SafeInt(a.Value + 1); }

    public override string ToString()
    {
        return Value.ToString();
    }
}
