/*
 * Factory that builds a MelvaVan profile over a given stream.
 */
using System.IO;

namespace SolleFen
{
	public delegate MelvaVan ProfileCreaterDelegate(Stream iostream);
}
