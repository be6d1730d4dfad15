/*
 * Maps the speaker names used in scripts to integer indices 0 through 5.
 */
using UnityEngine;

using System.Collections.Generic;

public static class VNScriptNames
{
	public static Dictionary<string,int> names = new Dictionary<string, int> {
		{"ISABELLA", 0},
		{"ROSE", 1},
		{"REBECCA", 2},
		{"???", 3},
		{"ASHTON", 4},
		{"None", 5},
	};
}
