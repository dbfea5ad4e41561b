/*
 * Serializable pair of mesh filters for one side: logo and result text.
 */
using System;
using UnityEngine;

namespace BRIDEREN
{
	[Serializable]
	public class ResultStateMeshData
	{
		public MeshFilter teamLogo;

		public MeshFilter resultText;
	}
}
