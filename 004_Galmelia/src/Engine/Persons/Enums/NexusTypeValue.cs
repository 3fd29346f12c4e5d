/*
 * Two values: ntNoNexus is zero and therefore the default, and ntNormalNexus is one.
 */
namespace Galmelia.Engine.Persons.Enums
{
	public enum NexusTypeValue
	{
		ntNoNexus,
		ntNormalNexus
	}
}
