// Stand-in for the Unity engine (headless): Camera projection, Material, Shader, textures, renderers and ParticleSystem (nothing is drawn).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        private float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        /// <summary>
        /// The projection uses only the camera's position, never its rotation; Unity maps through
        /// the camera's full transform.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var eye = transform.position;
            float scale = HalfHeightAt(position.z) / (Screen.height * 0.5f);
            return new Vector3(eye.x + (position.x - Screen.width * 0.5f) * scale,
                eye.y + (position.y - Screen.height * 0.5f) * scale, eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var eye = transform.position;
            float distance = position.z - eye.z;
            float scale = (Screen.height * 0.5f) / HalfHeightAt(distance);
            return new Vector3(Screen.width * 0.5f + (position.x - eye.x) * scale,
                Screen.height * 0.5f + (position.y - eye.y) * scale, distance);
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // This gives a new Shader for every name, even an unknown one, where Unity returns
            // null.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        /// <summary>
        /// The shader argument is dropped; a Unity Material keeps it as its shader.
        /// </summary>
        public Material(Shader shader)
        {
        }

        public Texture mainTexture { get; set; }

        // Nothing is drawn, so no shader reads these.
        public void SetFloat(string name, float value)
        {
        }

        public void SetTexture(string name, Texture value)
        {
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
        private Material _material;

        public Material material
        {
            get { return _material ?? (_material = new Material(Shader.Find("Standard"))); }
            set { _material = value; }
        }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;

        public void Clear(bool withChildren = true)
        {
            // No particles are simulated headless, so there is nothing to clear.
        }
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }
}
