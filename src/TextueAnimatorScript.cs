using UnityEngine;

// Usage: Attach script to a 3D object and set up the slice of sprites you want to animate!
public class TextueAnimatorScript : MonoBehaviour
{
    public Texture[] textures;
    public float speed;
 
    float time;
    Material material;

    void Awake()
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer)
        {
            // Reading material makes a per-object copy, and it is destroyed in OnDestroy so the
            // copy does not leak.
            material = GetComponent<Renderer>().material;
        }
    }

    void Start()
    {
    }

    void Update()
    {
        if (textures != null && textures.Length > 0)
        {
            // The wrapped time stays between 0 and the frame count. At speed 10 with 4 textures,
            // frames change every 0.1s and loop every 0.4s.
            time = Mathf.Repeat(time + Time.deltaTime * speed, textures.Length);
            // The clamp guards against float rounding that would give an index equal to the
            // length.
            int index = Mathf.Clamp(Mathf.FloorToInt(time), 0, textures.Length - 1);

            if (material)
            {
                material.mainTexture = textures[index];
            }
        }
    }

    void OnDestroy()
    {
        if (material)
        {
            Destroy(material);
        }
    }
}
