/*
 * A ForceZone variant holding tag strings, whose FixedUpdate override does nothing.
 */
using JALVIBEX.Attributes;

public class ForceZoneTags : ForceZone
{
	[Tag]
	public string[] m_Tags;

	protected override void FixedUpdate()
	{
		// Do not destroy
	}
}
