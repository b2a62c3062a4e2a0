/*
 * Every frame until it succeeds, looks within _radius on the layer mask for a collider with the
 * target tag. It climbs to that target's outermost tagged parent and, if _checkWall is set, waits
 * while something else blocks a raycast. It then builds one rope between this object and the
 * target. AddRope attaches distance joints at both ends, calls Rope2D.CreateRope, records the
 * result in ChainHolder and spreads RopeMass over the links. The update subscription is disposed
 * right after, so each component builds at most one rope.
 */
using System.Collections.Generic;
using System.Linq;
using CutTheBalloon.Util;
using PrimeFramework.DI;
using PrimeFramework.Utilities;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using PrimeFramework.Utilities.Extends;

namespace CutTheBalloon.Rope
{
    public class GenerateRope : MonoBehaviour
    {
        [SerializeField] private float _radius;
        [SerializeField] private LayerMask _layerMask;
        [SerializeField] private string _targetTag = "CupInObject";
        [SerializeField] private Point _point;
        [Header("障害物がある場合、ロープを張らない")] [SerializeField] private bool _checkWall;
        private int RopeLength = 1;
        public IList<ChainHolder> ChainHolder { get; private set; } = new List<ChainHolder>();
        private bool _generated = false;
        private System.IDisposable _disposable;
        /// <summary>
        /// 鎖のかたまりを取得
        /// </summary>
        private const int MassAnchor = 1000;

        private void Start()
        {
            _disposable = Observable.EveryUpdate().Subscribe(_ =>
            {
                // Extra guard on top of the dispose that follows a success.
                if (_generated) return;

                var colliders = Physics2D
                    .OverlapCircleAll(transform.position, _radius, _layerMask);
                
                // Takes the first collider with the tag, in the order the overlap query returns
                // them.
                var target = colliders
                    .Select(collider => collider.gameObject)
                    .FirstOrDefault(o => o.CompareTag(_targetTag));
                
                // No target yet, so the search runs again next frame.
                if (target == null) return;
                target = ChangeTargetParent(target);
                
                // A blocked line also retries every frame, so the rope appears once the path is
                // clear.
                if (_checkWall && IsHitWall2WayPoint(target, this.gameObject)) return;
                _point.ConnectPoint = target.transform;
                AddRope(_point);
                _generated = true;
                _disposable.Dispose();
            }).AddTo(this);
        }

        
        /// <summary>
        /// 親オブジェクトにもカップが乗っかっているかどうか。
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private GameObject ChangeTargetParent(GameObject target) 
        {
            // 【ノード解説】
            //
            // ①対象のゲームオブジェクトにペアレントがあるかどうかを確認
            //
            // ②ペアレントがあった場合、
            // それがカップInオブジェクトかどうかを確認
            //
            // ③親にもカップインオブジェクトがあった場合、
            // それを挟み込み地点の目標オブジェクトとする
            //
            // ④親がカップにない場合、例えば、机があった場合に判定から除外する

            while(target.transform.parent != null)
            {
                var parent = target.transform.parent;

                // A parent is adopted only if it has the tag and its layer is in the mask. The
                // climb stops at the first parent that fails, so a cup resting on a cup on a table
                // resolves to the lower cup.
                if (parent.gameObject.CompareTag(_targetTag)
                && _layerMask.Contains(parent.gameObject.layer))
                {
                    target = parent.gameObject;
                }
                else
                {
                    break;
                }
            }

            return target;
        }

        private void OnDrawGizmos()
        {
            Gizmos.DrawWireSphere(this.transform.position, _radius);
        }

        private void AddRope(Point point)
        {
            var rope = new Rope2D();
            var chainsHolder = new GameObject("GenerateRope Chains Holder");
            // Places the holder at z 1.
            chainsHolder.transform.position = new Vector3(0, 0, 1);
            
            var selfJoint = AddDistanceJoint2D(this.gameObject);
            var targetJoint = AddDistanceJoint2D(point.ConnectPoint.gameObject);
            var chainList = rope.CreateRope(chainsHolder, point.ChainPrefab, transform, point.ConnectPoint, false, false, true, true, true, true, point.Material, point.Width,
                RopeLength);
            ChainHolder.Add(new ChainHolder(chainsHolder, chainList));

            // The anchors from Point are applied after the rope links exist.
            selfJoint.anchor = point.SelfAnchor;
            selfJoint.connectedAnchor = point.SelfAnchorOffset; 
            targetJoint.anchor = point.Anchor;
            targetJoint.connectedAnchor = point.AnchorOffset;

            var linkCount = chainList.Count;
            foreach (var item in chainList.Indexed())
            {
                // Unless MakeRopeCollision is set, every link's collider becomes a trigger.
                if (point.MakeRopeCollision == false)
                {
                    item.Item1.GetComponent<Collider2D>().isTrigger = true;
                }

                    // The mass is converted to thousandths so it can be shared as an integer; for
                    // example RopeMass 1.5 becomes 1500. Each link's share from
                    // MathUtility.EqualityShareAt for its index is divided back by 1000.
                    var scaledMass = (point.RopeMass * MassAnchor).ToInt();
                    item.Item1.GetComponent<Rigidbody2D>().mass =
                        MathUtility.EqualityShareAt(linkCount, scaledMass, item.Item2) /
                        (float) MassAnchor;
            }
        }

        private DistanceJoint2D AddDistanceJoint2D(GameObject target)//ロープに距離ジョイントをアタッチ
        {
            var joint = target.AddComponent<DistanceJoint2D>();
            // Automatic distance is turned off so the joint does not take its length from the
            // current positions.
            joint.autoConfigureDistance = false;
            return joint;
        }

        /// <summary>
        /// Color.Lerp clamps index to 0 to 1: 0 gives yellow (1,1,0), 1 gives magenta (1,0,1) and
        /// 0.5 gives (1,0.5,0.5).
        /// </summary>
        private static Color GetColor(float index)
        {
            return Color.Lerp(new Color(1, 1, 0, 1), new Color(1, 0, 1, 1), index);
        }

        /// <summary>
        /// 2点の間に壁がある場合、線を貼らない
        /// </summary>
        /// <param name="target"></param>
        /// <param name="self"></param>
        /// <returns></returns>
        private bool IsHitWall2WayPoint(GameObject target, GameObject self)
        {
            // TargetをSelfへのベクトルを取得
            var diff = target.transform.position - self.transform.position;
            var direction = diff.normalized;

            // The ray has no distance limit and no layer mask.
            var hit = Physics2D.Raycast(self.transform.position, direction);
            if (hit.collider)
            {
                // True when the first collider on the ray, which has no length limit or layer
                // mask, is anything other than the target or one of its children.
                return !hit.transform.IsChildOf(target.transform);
            }

            // Nothing hit along the ray counts as a clear path.
            return false;
        }       
    }
}
