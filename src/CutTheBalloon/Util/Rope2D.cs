using System.Collections.Generic;
using UnityEngine;

namespace CutTheBalloon.Util
{
    /// <summary>
    /// Builds a rope: copies of a link prefab laid evenly from one point to another, each hinged to the
    /// one before it.
    /// </summary>
    public class Rope2D
    {
        /// <summary>
        /// How many links of the given size (their longer side) span the distance between the points; at
        /// least one.
        /// </summary>
        public static int ChainCount(Transform from, Transform to, Bounds bounds)
        {
            var step = Mathf.Max(bounds.size.x, bounds.size.y);
            var distance = Vector2.Distance(from.position, to.position);
            return step <= 0f ? 1 : Mathf.Max(1, Mathf.CeilToInt(distance / step));
        }

        /// <summary>
        /// Lays ChainCount * length links under holder, named "prefab i", from `from` to `to`. Each link has a
        /// body and a hinge to the link before it; the first is hinged to `from` (its body, else the world
        /// point) when hingeToStart, else its hinge is off; with hingeToEnd `to` gets a hinge to the last
        /// link. lockFirst/lockLast make those bodies kinematic; alignLinks turns each link's up toward
        /// `from`; useLineRenderer draws the rope with a UseLineRenderer on holder.
        /// </summary>
        /// <returns>The links from `from` to `to`.</returns>
        public List<Transform> CreateRope(GameObject holder, GameObject chainPrefab, Transform from, Transform to,
            bool lockFirst, bool lockLast, bool hingeToStart, bool hingeToEnd, bool alignLinks, bool useLineRenderer,
            Material material, float width, int length)
        {
            var prefabRenderer = chainPrefab.GetComponent<Renderer>();
            var count = ChainCount(from, to, prefabRenderer ? prefabRenderer.bounds : new Bounds()) * Mathf.Max(1, length);
            Vector2 start = from.position, span = (Vector2)to.position - start;
            var rotation = alignLinks ? Quaternion.Euler(0f, 0f, Mathf.Atan2(span.x, -span.y) * Mathf.Rad2Deg) : Quaternion.identity;
            var z = holder.transform.position.z;

            var links = new List<Transform>();
            Rigidbody2D previous = hingeToStart ? from.GetComponent<Rigidbody2D>() : null;
            for (var i = 0; i < count; i++)
            {
                Vector2 top = start + span * i / count, bottom = start + span * (i + 1) / count;
                Vector3 center = (top + bottom) * 0.5f;
                center.z = z;
                var link = Object.Instantiate(chainPrefab, center, rotation, holder.transform);
                link.name = chainPrefab.name + " " + i;
                var body = link.GetComponent<Rigidbody2D>() ?? link.AddComponent<Rigidbody2D>();
                var hinge = link.GetComponent<HingeJoint2D>() ?? link.AddComponent<HingeJoint2D>();
                hinge.autoConfigureConnectedAnchor = false;
                hinge.connectedBody = previous;
                hinge.anchor = link.transform.InverseTransformPoint(top);
                hinge.connectedAnchor = previous ? (Vector2)previous.transform.InverseTransformPoint(top) : top;
                if (i == 0) hinge.enabled = hingeToStart;
                if (i == 0 && lockFirst || i == count - 1 && lockLast) body.isKinematic = true;
                links.Add(link.transform);
                previous = body;
            }

            if (hingeToEnd)
            {
                var end = to.gameObject.AddComponent<HingeJoint2D>();
                end.autoConfigureConnectedAnchor = false;
                end.connectedBody = previous;
                end.anchor = Vector2.zero;
                end.connectedAnchor = previous.transform.InverseTransformPoint(to.position);
            }

            if (useLineRenderer) holder.AddComponent<UseLineRenderer>().Init(links, material, width);
            return links;
        }
    }
}
