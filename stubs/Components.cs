// Stand-in for Unity's data-only components, UI, TextMeshPro, Cinemachine and Tilemaps: values the host and tests read.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public float speed = 1;

        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.GetValueOrDefault(name) is true;
        public float GetFloat(string name) => parameters.GetValueOrDefault(name) is float f ? f : 0;
    }

    public class LineRenderer : Behaviour
    {
        Vector3[] positions = new Vector3[0];

        public float startWidth, endWidth;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public void SetPositions(Vector3[] newPositions) => newPositions.CopyTo(positions, 0);
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public string sortingLayerName;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    /// <summary>
    /// An orthographic camera centred on its transform.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth = 1920, pixelHeight = 1080;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        float unitsPerPixel => 2 * orthographicSize / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 position) => new Vector3(
            transform.position.x + (position.x - pixelWidth / 2f) * unitsPerPixel,
            transform.position.y + (position.y - pixelHeight / 2f) * unitsPerPixel);

        public Vector3 WorldToScreenPoint(Vector3 position) => new Vector3(
            (position.x - transform.position.x) / unitsPerPixel + pixelWidth / 2f,
            (position.y - transform.position.y) / unitsPerPixel + pixelHeight / 2f);
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// Each play prints "[audio] clip name".
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void PlayOneShot(AudioClip clip) => Debug.Log("[audio] " + clip.name);
        public void Play() => PlayOneShot(clip);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text = "";
    }
}

namespace Cinemachine
{
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineBasicMultiChannelPerlin
    {
        public float m_AmplitudeGain;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        readonly List<object> components = new List<object>();

        public Transform Follow;
        public LensSettings m_Lens;

        public T GetCinemachineComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddCinemachineComponent<T>() where T : new()
        {
            T component = new T();
            components.Add(component);
            return component;
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object
    {
    }

    public class Tile : TileBase
    {
    }

    /// <summary>
    /// Cells of one world unit from the transform's position.
    /// </summary>
    public class Tilemap : Behaviour
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public BoundsInt cellBounds
        {
            get
            {
                if (tiles.Count == 0)
                    return new BoundsInt();
                Vector3Int min = new Vector3Int(tiles.Keys.Min(p => p.x), tiles.Keys.Min(p => p.y), tiles.Keys.Min(p => p.z));
                Vector3Int max = new Vector3Int(tiles.Keys.Max(p => p.x), tiles.Keys.Max(p => p.y), tiles.Keys.Max(p => p.z));
                return new BoundsInt(min, new Vector3Int(max.x - min.x + 1, max.y - min.y + 1, max.z - min.z + 1));
            }
        }

        public void SetTile(Vector3Int position, TileBase tile) => tiles[position] = tile;
        public bool HasTile(Vector3Int position) => tiles.ContainsKey(position);
        public TileBase GetTile(Vector3Int position) => tiles.GetValueOrDefault(position);
        public Vector3 CellToWorld(Vector3Int position) => transform.position + new Vector3(position.x, position.y, position.z);
        public TileBase[] GetTilesBlock(BoundsInt bounds) => bounds.allPositionsWithin.Select(GetTile).ToArray();
    }
}
