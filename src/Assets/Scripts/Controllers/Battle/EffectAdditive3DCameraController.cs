/*
 * Stretches the foreground monitor quad to the given camera's viewport corners. Its transform is
 * reset first, so local vertex positions equal world positions. Then each of the first four
 * vertices moves to the world position of its matching viewport corner.
 */
using UnityEngine;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Battle {
	/// <summary>
	/// 追加エフェクト３Dカメラ制御
	/// </summary>
	public class EffectAdditive3DCameraController : Framework.SelririxMonoBehaviour {
		//--------------------------------------------------------------
		#region フィールド
		//--------------------------------------------------------------
		/// <summary>
		/// 前面に来るモニターのメッシュ情報
		/// </summary>
		public MeshFilter foregroundMonitorMeshFilter;

		/// <summary>
		/// カメラ
		/// </summary>
		public Camera camera;
		#endregion

		//--------------------------------------------------------------
		#region メソッド
		//--------------------------------------------------------------
		/// <summary>
		/// 初期化する
		/// </summary>
		/// <param name="cam">基準となるカメラ</param>
		public void Initialize(Camera cam) {
			foregroundMonitorMeshFilter.transform.position = Vector3.zero;
			foregroundMonitorMeshFilter.transform.rotation = Quaternion.identity;
			foregroundMonitorMeshFilter.transform.localScale = Vector3.one;

			var vertices = foregroundMonitorMeshFilter.mesh.vertices;
			for (int i = 0; i < 4; i++) {
				Debug.Log("old vertices[{0}]: {1}".Formats(i, vertices[i]));
				// The signs of x and y pick the corner, e.g. a vertex at (-0.5, 0.5) maps to
				// viewport (0, 1), the top-left; only x and y are copied back, so each vertex
				// keeps its own z.
				var point = new Vector2(vertices[i].x > 0 ? 1 : 0, vertices[i].y > 0 ? 1 : 0);
				var worldPoint = cam.ViewportToWorldPoint(point);
				vertices[i].x = worldPoint.x;
				vertices[i].y = worldPoint.y;
				Debug.Log("new vertices[{0}]: {1}".Formats(i, vertices[i]));
			}
			// vertices returns a copy, so the edited array must be assigned back, and the bounds
			// are recalculated to match.
			foregroundMonitorMeshFilter.mesh.vertices = vertices;
			foregroundMonitorMeshFilter.mesh.RecalculateBounds();
		}
		#endregion
	}
}
