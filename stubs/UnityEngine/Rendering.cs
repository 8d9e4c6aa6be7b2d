// Stand-in for Unity's rendering, animation and audio parts: nothing is drawn or heard, each part
// holds its state; the camera maps viewport, screen and world points as an orthographic one does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            // Only the colour is copied here, while Unity's copy constructor also copies the
            // shader, textures and other properties.
            color = source.color;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        private Material _material;

        // The first read makes this renderer's own copy, so changing it leaves the shared one alone.
        public Material material
        {
            get
            {
                if (_material == null)
                {
                    _material = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                }
                return _material;
            }
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;

        /// <summary>
        /// This and RecalculateBounds have empty bodies, so nothing is computed from the vertices,
        /// unlike Unity.
        /// </summary>
        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private readonly List<Vector3> _positions = new List<Vector3>();

        public int positionCount
        {
            get => _positions.Count;
            set
            {
                if (value < _positions.Count)
                {
                    _positions.RemoveRange(value, _positions.Count - value);
                }
                else
                {
                    _positions.AddRange(new Vector3[value - _positions.Count]);
                }
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return _positions[index];
        }

        public void SetPositions(Vector3[] positions)
        {
            for (var i = 0; i < positions.Length && i < _positions.Count; i++)
            {
                _positions[i] = positions[i];
            }
        }

        public int GetPositions(Vector3[] positions)
        {
            var count = Math.Min(positions.Length, _positions.Count);
            _positions.CopyTo(0, positions, 0, count);
            return count;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true once set, unlike Unity, where a system that does not loop stops
            // after its duration.
            isPlaying = true;
        }
    }

    public class Animator : Behaviour
    {
        internal string LastTrigger { get; private set; }

        public void SetTrigger(string name)
        {
            LastTrigger = name;
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;

        public bool Play()
        {
            return clip != null;
        }
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        private int _playFrame = -1;

        // Sounds have no length here: a source counts as playing during the frame it was started.
        public bool isPlaying => _playFrame == Time.frameCount;

        public void Play()
        {
            _playFrame = Time.frameCount;
            Host.SoundStarted(this);
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The camera defaults to orthographic here, while a new Unity camera is a perspective one.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float aspect => Screen.width / (float)Screen.height;

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect,
                (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // Camera-local coordinates are the offset's components along the camera's own axes.
            var d = position - transform.position;
            var x = Vector3.Dot(d, transform.right);
            var y = Vector3.Dot(d, transform.up);
            var z = Vector3.Dot(d, transform.forward);
            return new Vector3((x / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                (y / (2f * orthographicSize) + 0.5f) * Screen.height, z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }
    }
}
