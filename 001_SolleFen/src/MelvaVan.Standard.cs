/*
 * Plain holder for a reply from the slave: a start byte, three nullable fields, a MemoryStream
 * payload and a ushort.
 */
using System;
using System.IO;

using static System.Math;

using BinStructHelperStandard;
using static UtilsStandard.Utils;

namespace SolleFen
{
	public class FromSlave
	{
		public byte startchar;
		public ushort? oooo;
		public byte? ii;
		public byte? ee;
		public MemoryStream dd;
		public ushort cccc;
	}
}
