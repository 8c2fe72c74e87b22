/// <summary>
/// Internal value type holding an int and a ClassA reference.
/// </summary>
internal struct StructA
{
    public int Arr;
    public ClassA classA;
}
