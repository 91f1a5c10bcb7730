/*
 * Holds an object's placement as world position, world rotation and local scale, with subtraction
 * giving the change from one placement to another and addition applying a change; SetTRS writes a
 * placement back onto a Transform.
 */
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// A world position, world rotation and local scale. a - b is the change from b to a, and
    /// b + (a - b) gives a back.
    /// </summary>
    public struct EditorTransform
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;

        public EditorTransform(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
        }

        public EditorTransform(Transform transform) : this(transform.position, transform.rotation, transform.localScale)
        {
        }

        public static EditorTransform operator -(EditorTransform a, EditorTransform b)
        {
            // Scale changes are per-axis ratios: (2, 4, 1) minus (1, 2, 1) gives (2, 2, 1).
            Vector3 scale = new Vector3(a.scale.x / b.scale.x, a.scale.y / b.scale.y, a.scale.z / b.scale.z);
            return new EditorTransform(a.position - b.position, a.rotation * Quaternion.Inverse(b.rotation), scale);
        }

        public static EditorTransform operator +(EditorTransform a, EditorTransform delta)
        {
            // The change's rotation multiplies on the left, so b + (a - b) gives (a · b⁻¹) · b =
            // a.
            return new EditorTransform(a.position + delta.position, delta.rotation * a.rotation, Vector3.Scale(a.scale, delta.scale));
        }
    }

    public static class EditorTransformExtensions
    {
        public static void SetTRS(this Transform transform, EditorTransform editorTransform)
        {
            transform.position = editorTransform.position;
            transform.rotation = editorTransform.rotation;
            transform.localScale = editorTransform.scale;
        }
    }
}
