/*
 * Popup that draws a filled six-point shape and a straight line between two markers. Open builds a
 * new mesh from six marker positions, aligns the line sprite between the start and end markers,
 * asks the graph renderer to draw, and then shows the popup.
 */
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN {

	public class GraphTestPopup : NGUIPopup {

		[SerializeField] private GameObject startPoint;
		[SerializeField] private GameObject endPoint;
		[SerializeField] private GameObject line;

		[SerializeField] private List<GameObject> meshPositions;

		public PopupState Open() {
			CreateMesh();
			SetLine();
			this.Find<RenderLineGraph>("Info/GameObject").RenderLine();
			return ShowPopup();
		}

		protected override void OnFirstShow() { }
		protected override void OnShow() { }

		private void SetLine() {
			Vector3 startPos = startPoint.transform.localPosition;
			Vector3 endPos = endPoint.transform.localPosition;
			// Atan2 gives the slope in radians, which is converted to degrees for the Z rotation.
			// Start (0,0) and end (100,100) give 45 degrees, a midpoint of (50,50) and a width of
			// 141.
			float rad = Mathf.Atan2(endPos.y - startPos.y, endPos.x - startPos.x);
			float angle = (rad * 180f) / Mathf.PI;

			line.transform.localPosition = new Vector3((endPos.x + startPos.x) / 2f, (endPos.y + startPos.y) / 2f, 0);
			line.transform.localEulerAngles = new Vector3(0, 0, angle);
			line.GetComponent<UISprite>().width = GetDistance(startPos, endPos);
		}

		private int GetDistance(Vector3 startPos, Vector3 endPos) {
			float distX = endPos.x - startPos.x;
			float distY = endPos.y - startPos.y;

			// The cast truncates toward zero, so a length of 141.42 becomes 141.
			return (int)Mathf.Sqrt(Mathf.Pow(distX, 2) + Mathf.Pow(distY, 2));
		}

		private void Update() {
		}

		private void InitMesh() {
			MeshFilter meshFilter = this.Find<MeshFilter>("Info/GameObject/Mesh1");
			Mesh mesh = new Mesh();
			meshFilter.mesh = mesh;
		}

		private void CreateMesh() {
			MeshFilter meshFilter = this.Find<MeshFilter>("Info/GameObject/Mesh1");
			Mesh mesh = new Mesh();
			meshFilter.mesh = mesh;

			var vertices = new Vector3[] {
				meshPositions[0].transform.localPosition,meshPositions[1].transform.localPosition, meshPositions[2].transform.localPosition,
				meshPositions[3].transform.localPosition,meshPositions[4].transform.localPosition, meshPositions[5].transform.localPosition
			};

			// Four triangles fanned out from vertex 0 across vertices 1 to 5, all facing negative
			// Z. meshPositions must hold at least six entries.
			int[] triangles = new int[] { 0, 2, 1, 0, 3, 2, 0, 4, 3, 0, 5, 4 };

			Vector3[] normals = new Vector3[vertices.Length];

			for (int i = 0; i < normals.Length; i++) {
				normals[i] = -Vector3.forward;
			}

			var uv = new Vector2[] {
				new Vector2(0, 0.25f), new Vector2(0, 0.75f), new Vector2(0.5f, 1),
				new Vector2(1, 0.75f), new Vector2(1, 0.25f), new Vector2(0.5f, 0)
			};

			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.normals = normals;
			mesh.uv = uv;
		}

	}
}
