/*
 * Builds physical ropes when the object starts. For each entry in Points, a Rope2D chain is made
 * between this object and the entry's ConnectPoint, held at both ends by DistanceJoint2D
 * components, and stored in ChainHolder with its link transforms. The entry's rope mass is then
 * split across the links. In the editor, gizmo lines preview each rope that would have at least
 * two links.
 */
using System.Collections.Generic;
using CutTheBalloon.Util;
using PrimeFramework.Extensions;
using PrimeFramework.Utilities.Extends;
using UnityEngine;

namespace CutTheBalloon.Rope
{
	/// <summary>
	/// ロープ生成クラス
	/// </summary>
	public class RopeBehavior: MonoBehaviour
	{
		/// <summary>
		/// Fixed-point scale for mass: RopeMass is multiplied by this so it can be shared as an
		/// integer, then divided back for each link.
		/// </summary>
		private 	const	int						MassAnchor	= 1000;

		/// <summary>
		/// Passed to Rope2D.CreateRope as the last argument for every rope.
		/// </summary>
		private 			int						RopeLength			= 1;

		/// <summary>
		/// チェインのフォルダのモデルリスト
		/// </summary>
		public 	IList<ChainHolder>		ChainHolder 		{ get; private set;}	= new List<ChainHolder>();
		
		[SerializeField]
				public	List<Point>				Points;

		/// <summary>
		/// ロープ生成をプレイ
		/// </summary>
		public void DrawPointListRope()
		{
			// Calls AddRope once per entry in list order, so ChainHolder gains one entry per
			// point.
			Points.ForEach(AddRope);
		}

		/// <summary>
		/// ロープ生成メソッド
		/// </summary>
		/// <param Name="point">生成情報</param>
		public void AddRope(Point point)
		{
			var rope = new Rope2D();
			// Each rope gets its own holder object at z = 1, and the holder is kept together with
			// the created link transforms in ChainHolder.
			var chainsHolder = new GameObject("Chains Holder");
			chainsHolder.transform.position = new Vector3(0,0,1);
			
			// One joint goes on this object and one on the connect point for every rope, so
			// several points add several joints to this object.
			var distanceJoint = AddDistanceJoint2D(gameObject);
			var chainDistanceJoint = AddDistanceJoint2D(point.ConnectPoint.gameObject);
			
			var transforms = rope.CreateRope(chainsHolder, point.ChainPrefab, transform, point.ConnectPoint, false, false, true,
											  true, true, true, point.Material, point.Width, RopeLength);
			ChainHolder.Add(new ChainHolder(chainsHolder, transforms));

			// Anchors are set after CreateRope, and the connected anchors take the offset values.
			distanceJoint.anchor = point.SelfAnchor;
			distanceJoint.connectedAnchor = point.SelfAnchorOffset;
			chainDistanceJoint.anchor 		   = point.Anchor;
			chainDistanceJoint.connectedAnchor = point.AnchorOffset;

			var transformCount = transforms.Count;
			transforms.Indexed().ForEach(pair =>
			{
				// Without rope collision the link colliders become triggers, so they still report
				// contacts but don't push other bodies.
				if(!point.MakeRopeCollision)
				{
					pair.Item1.GetComponent<Collider2D>().isTrigger = true;
				}
				// Example: RopeMass 0.5 gives 500 units; EqualityShareAt gets the link count, that
				// total and the link index, and a share of 125 becomes a mass of 0.125.
				var mass = point.RopeMass * MassAnchor;
				pair.Item1.GetComponent<Rigidbody2D>().mass = (float)MathUtility.EqualityShareAt(transformCount, mass.ToInt(), pair.Item2) / MassAnchor;
			});
		}

		protected virtual void Start()
		{
			DrawPointListRope();
		}
		
		/// <summary>
		/// DistanceJoint2D追加メソッド
		/// </summary>
		/// <param name="target">追加GameObject</param>
		private DistanceJoint2D AddDistanceJoint2D(GameObject target)
		{
			var joint =  target.AddComponent<DistanceJoint2D>();
			// With auto-configure off, Unity doesn't recompute the joint's distance from the
			// bodies' positions.
			joint.autoConfigureDistance = false;
			return joint;
		}

		private void OnDrawGizmos()
		{
			// With no points there is nothing to draw, and the division by the point count below
			// is never reached.
			if (Points == null || Points.Count == 0)
			{
				return;
			}
			var center       =  transform.position;
			float listCount   =  0;
			var listMaxCount = Points.Count;
			Points.ForEach(point=>
			{
				// Entries not fully set up in the inspector are skipped without drawing.
				if(point == null || point.ConnectPoint == null || point.Material == null || point.ChainPrefab == null)
				{
					return;
				}
				// The link count comes from the distance between the two ends and the bounds of
				// the prefab's renderer.
				var  chainCount = Rope2D.ChainCount(transform,point.ConnectPoint.transform, point.ChainPrefab.GetComponent<Renderer>().bounds);
				// Only ropes with two or more links are drawn; listCount counts drawn lines, so
				// with four drawable points the colours step through 0.25, 0.5, 0.75 and 1.
				if(chainCount>= 2)
				{
					listCount++;
					Gizmos.color = GetColor(listCount/listMaxCount);
					Gizmos.DrawLine((Vector2)center+point.SelfAnchor+point.SelfAnchorOffset,(Vector2)point.ConnectPoint.transform.position+point.Anchor+point.AnchorOffset);
				}
			});
		}
		
		/// <summary>
		/// index から色を取得する
		/// </summary>
		/// <param name="index">(0～1)</param>
		/// <returns>x→y(r)(g)</returns>
		private static Color GetColor(float index)
		{
			// 0 gives yellow and 1 gives magenta: red stays full while green falls and blue rises.
			return Color.Lerp(new Color(1f,1f,0f,1f),new Color(1f,0f,1f,1f),index);
		}
	}
}
