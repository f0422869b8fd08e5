// A point turned in the horizontal plane: Rotate keeps the result of turning a vector by an angle given as cos/sin.
internal class PhysicsBody
{
    internal Point3 Value;

    internal void Rotate(Point3 a, Fixed b, Fixed c)
    {
        this.Value = new Point3(a.x * b - a.y * c, a.x * c + a.y * b, a.z);
    }
}
