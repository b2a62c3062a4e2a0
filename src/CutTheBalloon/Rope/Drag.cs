/*
 * Lets the player drag tagged 2D bodies with the right mouse button or the first touch. On each
 * frame of a press, the pointer becomes a world point and a helper object carrying a SpringJoint2D
 * is moved there. A raycast at that point picks a body tagged tack, candy or rope2D that has a
 * Rigidbody2D and springs it to the pointer. If nothing is spring-dragged and the first object hit
 * is a tack, that tack's transform is moved directly instead. On release the joint is detached,
 * any non-candy body is put to sleep and made kinematic, and all drag state is cleared.
 */
using UnityEngine;

namespace CutTheBalloon.Rope {
    public class Drag : MonoBehaviour {
        public bool ForTouchScreen;

        public GameObject
            Dragger;

        public LayerMask
            LayerMask;

        public bool
            UsePerspectiveCamera;

        public float
            DistanceFromCamera = 9;

        private SpringJoint2D
            _springJoint;

        private Rigidbody2D
            _connectedRb;

        private bool
            _dragging;

        private Transform
            _hitObject;

        private bool
            _movingTransform;

        private Camera
            _camera;

        // Use this for initialization
        private void Start() {
            // With no dragger assigned, one is created with its own SpringJoint2D so the lookup
            // below finds a joint.
            if (!Dragger) {
                Dragger = new GameObject("dragger");
                Dragger.AddComponent <SpringJoint2D>();
            }

            _springJoint = Dragger.GetComponent <SpringJoint2D>();
            _camera = Camera.main;
        }

        // Update is called once per frame
        private void Update() {
            // In touch mode any touch counts as a press; otherwise only mouse button 1, the right
            // button, is read.
            var mousePress = ForTouchScreen ? Input.touchCount > 0 : Input.GetMouseButton(1);

            if (mousePress) {
                Vector3 worldPosition;

                if (ForTouchScreen) {
                    if (UsePerspectiveCamera) {
                        worldPosition = _camera.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, DistanceFromCamera));
                    } else {
                        worldPosition = _camera.ScreenToWorldPoint(Input.GetTouch(0).position);
                    }
                } else if (UsePerspectiveCamera) {
                    // A perspective camera needs a depth in z to map a screen point;
                    // DistanceFromCamera supplies it, 9 units by default.
                    worldPosition = _camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, DistanceFromCamera));
                } else {
                    worldPosition = _camera.ScreenToWorldPoint(Input.mousePosition);
                }

                // For the orthographic case, z is pinned to -1 whatever the camera returned.
                if (!UsePerspectiveCamera) {
                    worldPosition.z = -1;
                }

                Dragger.transform.position = worldPosition;

                var hit2D = Physics2D.Raycast(worldPosition, Vector2.zero, Mathf.Infinity, LayerMask);

                // The first object hit is kept until release, so a tack stays grabbed even if the
                // pointer moves off it.
                if (!_hitObject) {
                    _hitObject = hit2D.transform;
                }

                if (!_dragging && !_movingTransform && hit2D.collider != null) {
                    if (hit2D.collider.CompareTag("tack") || hit2D.collider.CompareTag("candy") || hit2D.collider.CompareTag("rope2D")) {
                        if (hit2D.collider.GetComponent <Rigidbody2D>()) {
                            // Joint anchors are local, so the hit point is converted into the
                            // dragger's frame and the hit body's frame.
                            _springJoint.anchor = _springJoint.transform.InverseTransformPoint(hit2D.point);
                            _springJoint.connectedAnchor = hit2D.transform.InverseTransformPoint(hit2D.point);

                            _springJoint.connectedBody = hit2D.collider
                                                              .GetComponent <Rigidbody2D>();
                            _connectedRb = hit2D.collider.GetComponent <Rigidbody2D>();
                            // The body must be dynamic for the spring to pull it.
                            _connectedRb.isKinematic = false;
                            _dragging = true;
                        }
                    }
                }

                if (!_dragging && _hitObject && _hitObject.CompareTag("tack")) {
                    _hitObject.position = worldPosition;
                    _movingTransform = true;
                }
            } else {
                if (_springJoint) {
                    if (_springJoint.connectedBody != null) {
                        if (_connectedRb) {
                            if (!_connectedRb.transform.CompareTag("candy")) {
                                // Non-candy bodies are stopped and frozen where they were dropped.
                                _connectedRb.Sleep();
                                _connectedRb.isKinematic = true;
                            }
                        }

                        _springJoint.connectedBody = null;
                    }
                }

                _dragging = false;
                _movingTransform = false;

                _hitObject = null;
            }
        }
    }
}
