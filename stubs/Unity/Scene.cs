// Stand-in for the Unity engine (UnityEngine): renderers, materials, sound, 2D colliders and
// Physics2D. Nothing is drawn or played.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() { }

        public void Stop() { }
    }

    public class Material : Object
    {
        public Color color;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;

        /// <summary>
        /// Ignores the property name and always sets mainTextureOffset, where Unity sets the
        /// texture property that is named.
        /// </summary>
        public void SetTextureOffset(string propertyName, Vector2 offset) { mainTextureOffset = offset; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;

        /// <summary>Centre at the position, size the scale.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        public Material[] sharedMaterials = new Material[0];
        bool instanced;

        /// <summary>The first read makes this renderer's own copies, named as Unity names them.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    // Copies only the name, colour and main texture, so an offset set earlier is
                    // lost; Unity's instances copy every property.
                    sharedMaterials = sharedMaterials.Select(m => new Material { name = m.name + " (Instance)", color = m.color, mainTexture = m.mainTexture }).ToArray();
                    instanced = true;
                }
                return sharedMaterials.ToArray();
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public abstract class Collider2D : Behaviour
    {
        public abstract bool OverlapPoint(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 s = transform.lossyScale;
            return Mathf.Abs(point.x - transform.position.x) <= Mathf.Abs(size.x * s.x) / 2
                && Mathf.Abs(point.y - transform.position.y) <= Mathf.Abs(size.y * s.y) / 2;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 s = transform.lossyScale;
            return Vector2.Distance(point, transform.position) <= radius * System.Math.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics2D
    {
        /// <summary>The enabled collider of an active object containing the point, nearest the camera (lowest z) first.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored: only colliders containing the origin count, whereas Unity
            // casts a ray along the direction.
            IEnumerable<Collider2D> hits = Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .OfType<Collider2D>().Where(c => c.enabled && c.OverlapPoint(origin));
            return new RaycastHit2D { collider = hits.OrderBy(c => c.transform.position.z).FirstOrDefault(), point = origin };
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class Image : MonoBehaviour { }

    public class InputField : MonoBehaviour
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour { }
}

namespace UnityEngine.Assertions
{
    /// <summary>Empty: the scripts only name this namespace.</summary>
    public static class Assert { }
}
