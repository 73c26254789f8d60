/// <summary>
/// A contract for types that can render themselves as a JSON string.
/// </summary>
public interface IJSONEncodeable
{
	string ToJSON();
}
