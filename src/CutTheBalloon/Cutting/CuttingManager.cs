/*
 * Spawns a cut marker under the pointer on each left-button press. Every frame it converts the
 * mouse position to world space, and on the press frame it instantiates the cutting prefab there
 * at z -4.75 as a child of the manager.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace CutTheBalloon.Cutting
{
	public class CuttingManager : MonoBehaviour
	{
		[SerializeField] private GameObject _cuttingPrefab;

		private void Start()
		{
			this.UpdateAsObservable()
				.Subscribe(_ =>
				{
					// GetMousePosition dereferences Camera.main, so frames without a main camera
					// are skipped before it is called.
					if (Camera.main == null) return;
					
					var mousePosition = GetMousePosition();

					if (Input.GetMouseButtonDown(0))
					{
						var cutting = Instantiate(_cuttingPrefab);
						cutting.transform.position = new Vector3((float)mousePosition.x, (float)mousePosition.y, -4.75f);
						cutting.transform.parent = transform;
					}
				});
		}

		/// <summary>
		/// Converts the screen mouse position through the main camera and drops z with the Vector2
		/// cast; it needs Camera.main to be non-null.
		/// </summary>
		private static Vector2D GetMousePosition()
			=> new Vector2D(
				(Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition)
			);
	}
}
