/*
 * A cut marker that lives for one second and slices balloons on contact. When its trigger meets an
 * object tagged CuttableObject, it turns its collider outline into a slicing polygon placed at its
 * own position. It slices every Slicer2D polygon with that shape and throws away pieces that lie
 * inside a 2.5-sized pentagon around itself. The remaining pieces are applied, or the sliced
 * object is destroyed when none remain. The collider is then disabled, so later contacts do not
 * slice again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace CutTheBalloon.Cutting
{
	public class CuttingObject : MonoBehaviour
	{
		[SerializeField] private PolygonCollider2D _polygonCollider2D;
		
		private void Start()
		{
			Observable
				.Timer(TimeSpan.FromSeconds(1))
				.Subscribe(_ => Destroy(gameObject))
				.AddTo(this);
			
			this
				.OnTriggerEnter2DAsObservable()
				.Where(collision => collision.transform.tag.Equals("CuttableObject"))
				.Subscribe(collision =>
				{
					var mypos = new Vector2D((Vector2)transform.position);
					var vector2Ds = new List<Vector2D>();
					_polygonCollider2D.points.ToList().ForEach(vec2 =>
					{
						vector2Ds.Add(new Vector2D(
							vec2.x
							, vec2.y
						));
					});

					var myPoly = Polygon2D.Create(Polygon2D.PolygonType.Pentagon, 2.5f);
					var polySlice = new Polygon2D(vector2Ds, null);
					// Collider points are local, so both polygons are shifted by position only;
					// rotation and scale are not applied.
					polySlice = polySlice.ToOffset(mypos);
					myPoly = myPoly.ToOffset(mypos);

					// Slices each object returned by Slicer2D.GetList, not only the one that was
					// touched.
					foreach (var slicer2D in Slicer2D.GetList())
					{
						var polygon = slicer2D.GetPolygon();
						var polyL = polygon.ToWorldSpace(slicer2D.transform);
						var slice = Slicer2D.API.PolygonSlice(polyL, polySlice);
						if (0 < slice.polygons.Count)
						{
							// Iterates over a copy because pieces are removed from slice.polygons
							// inside the loop.
							foreach (var poly in new List<Polygon2D>(slice.polygons))
							{
								if (myPoly.PolyInPoly(poly))
								{
									slice.polygons.Remove(poly);
								}
							}

							if (0 < slice.polygons.Count)
							{
								slicer2D.PerformResult(slice.polygons, new Slice2D());
							}
							else
							{
								Destroy(slicer2D.gameObject);
							}
						}
					}
					
					_polygonCollider2D.enabled = false;
				});
		}
	}
}
