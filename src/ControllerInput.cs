/// <summary>
/// Holds a button number and an axis id as two plain integers.
/// </summary>
class ControllerInput
{
    internal int Button;
    internal int AxisId;
}
