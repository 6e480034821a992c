// Stand-in for the Unity engine's transforms (UnityEngine.Transform, RectTransform), written for this project's scripts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lpos;
        internal Quaternion lrot = new Quaternion(0, 0, 0, 1);
        internal Vector3 lscale = new Vector3(1, 1, 1);

        internal Transform() { }

        internal virtual void CopyFrom(Transform o) { lpos = o.localPosition; lrot = o.lrot; lscale = o.lscale; }
        public virtual Vector3 localPosition { get => lpos; set => lpos = value; }
        public Quaternion localRotation { get => lrot; set => lrot = value; }
        public Vector3 localScale { get => lscale; set => lscale = value; }
        /// <summary>
        /// Read-only in this stub, whereas Unity's localEulerAngles also has a setter.
        /// </summary>
        public Vector3 localEulerAngles => lrot.eulerAngles;

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lrot : TMath.Mul(parentT.rotation, lrot);
            set => lrot = parentT == null ? value : TMath.Mul(TMath.Inv(parentT.rotation), value);
        }
        public Vector3 lossyScale => parentT == null ? lscale : TMath.Scale(parentT.lossyScale, lscale);
        public Vector3 forward { get => TMath.Rot(rotation, new Vector3(0, 0, 1)); set => rotation = TMath.LookRotation(value, new Vector3(0, 1, 0)); }
        public Vector3 right => TMath.Rot(rotation, new Vector3(1, 0, 0));
        public Vector3 up => TMath.Rot(rotation, new Vector3(0, 1, 0));

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
        public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation) { this.localPosition = localPosition; lrot = localRotation; }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = TMath.Add(localPosition, TMath.Rot(lrot, TMath.Scale(lscale, p)));
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = parentT == null ? p : parentT.InverseTransformPoint(p);
            v = TMath.Rot(TMath.Inv(lrot), TMath.Sub(v, localPosition));
            return new Vector3(Div(v.x, lscale.x), Div(v.y, lscale.y), Div(v.z, lscale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = TMath.Sub(worldPosition, position);
            if (d.x != 0 || d.y != 0 || d.z != 0) rotation = TMath.LookRotation(d, worldUp);
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) => lrot = TMath.Mul(lrot, Quaternion.Euler(xAngle, yAngle, zAngle));

        public Transform parent => parentT;
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT || destroyed) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot parent a transform to its own child."); return; }
            var wp = position; var wr = rotation; var ws = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            int oldScene = root.gameObject.sceneHandle;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (p == null) gameObject.sceneHandle = oldScene;
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? new Vector3(1, 1, 1) : p.lossyScale;
                lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (gameObject.activeInHierarchy != wasActive) Lifecycle.HierarchyActiveChanged(gameObject, !wasActive);
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = part == ".." ? t.parentT : t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// Root objects are counted across every scene here, destroyed ones included, while Unity
        /// numbers root objects within their own scene.
        /// </summary>
        public int GetSiblingIndex() => parentT == null ? EngineHost.gameObjects.Where(g => g.transform.parentT == null).Select(g => g.transform).ToList().IndexOf(this) : parentT.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // Root transforms keep their order here; Unity reorders them among the root objects of
            // their scene.
            if (parentT == null) return;
            var list = parentT.children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 anchored;
        float z;
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        internal override void CopyFrom(Transform o)
        {
            base.CopyFrom(o);
            if (o is RectTransform r) { anchored = r.anchored; z = r.z; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; sizeDelta = r.sizeDelta; }
            else localPosition = o.localPosition;
        }

        Vector2 ParentSize => parentT is RectTransform p ? new Vector2(p.rect.width, p.rect.height) : new Vector2(0, 0);
        Vector2 AnchorReference()
        {
            if (!(parentT is RectTransform p)) return new Vector2(0, 0);
            var r = p.rect;
            return new Vector2(r.x + r.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
                               r.y + r.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
        }

        public Vector2 anchoredPosition { get => anchored; set => anchored = value; }
        public override Vector3 localPosition
        {
            get { var a = AnchorReference(); return new Vector3(a.x + anchored.x, a.y + anchored.y, z); }
            set { var a = AnchorReference(); anchored = new Vector2(value.x - a.x, value.y - a.y); z = value.z; }
        }

        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                float w = sizeDelta.x + ps.x * (anchorMax.x - anchorMin.x), h = sizeDelta.y + ps.y * (anchorMax.y - anchorMin.y);
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get => new Vector2(anchored.x - sizeDelta.x * pivot.x, anchored.y - sizeDelta.y * pivot.y);
            set
            {
                var cur = offsetMin; float dx = value.x - cur.x, dy = value.y - cur.y;
                sizeDelta = new Vector2(sizeDelta.x - dx, sizeDelta.y - dy);
                anchored = new Vector2(anchored.x + dx * (1 - pivot.x), anchored.y + dy * (1 - pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get => new Vector2(anchored.x + sizeDelta.x * (1 - pivot.x), anchored.y + sizeDelta.y * (1 - pivot.y));
            set
            {
                var cur = offsetMax; float dx = value.x - cur.x, dy = value.y - cur.y;
                sizeDelta = new Vector2(sizeDelta.x + dx, sizeDelta.y + dy);
                anchored = new Vector2(anchored.x + dx * pivot.x, anchored.y + dy * pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize;
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size - ps.x * (anchorMax.x - anchorMin.x), sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size - ps.y * (anchorMax.y - anchorMin.y));
        }

        /// <summary>
        /// A null or short array throws here, while Unity logs an error and returns.
        /// </summary>
        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.x, r.y, 0);
            corners[1] = new Vector3(r.x, r.y + r.height, 0);
            corners[2] = new Vector3(r.x + r.width, r.y + r.height, 0);
            corners[3] = new Vector3(r.x + r.width, r.y, 0);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }

    static class TMath
    {
        public static Vector3 Add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 Sub(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Quaternion Inv(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        public static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public static Vector3 Rot(Quaternion q, Vector3 v)
        {
            float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + (q.y * tz - q.z * ty), v.y + q.w * ty + (q.z * tx - q.x * tz), v.z + q.w * tz + (q.x * ty - q.y * tx));
        }
        static Vector3 Norm(Vector3 v) { float m = MathF.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z); return m < 1e-6f ? new Vector3(0, 0, 0) : new Vector3(v.x / m, v.y / m, v.z / m); }
        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            var f = Norm(forward);
            var r = Norm(Cross(up, f));
            if (r.x == 0 && r.y == 0 && r.z == 0) r = Norm(Cross(new Vector3(1, 0, 0), f));
            var u = Cross(f, r);
            float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
            float t = m00 + m11 + m22;
            if (t > 0) { float s = MathF.Sqrt(t + 1) * 2; return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s); }
            if (m00 > m11 && m00 > m22) { float s = MathF.Sqrt(1 + m00 - m11 - m22) * 2; return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
            if (m11 > m22) { float s = MathF.Sqrt(1 + m11 - m00 - m22) * 2; return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s); }
            { float s = MathF.Sqrt(1 + m22 - m00 - m11) * 2; return new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s); }
        }
    }
}
