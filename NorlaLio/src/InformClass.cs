/*
 * Holds a Version field; the literal 023 is the integer 23.
 */
using System;
using System.Windows.Forms;
using System.Media;

namespace NorlaLio {
	public class InformClass {
		public int Version = 023;

	}


}
