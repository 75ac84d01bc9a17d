/*
 * Base for camera post effects; the shader's material is built lazily on first access and cached.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class PostEffectBase : MonoBehaviour {
	public Shader shader;
    private Material _material;
    public Material _Material
    {
        get
        {
            // A null result is not cached, so a missing or unsupported shader is retried on every
            // access.
            if (_material == null)
                _material = GenerateMaterial(shader);
            return _material;
        }
    }

    protected Material GenerateMaterial(Shader shader)
    {
        if (shader == null)
            return null;

        if (!shader.isSupported)
            return null;

        Material _material = new Material(shader);
        // DontSave keeps this runtime material out of saved scenes.
        _material.hideFlags = HideFlags.DontSave;
        if (_material)
            return _material;
        else
            return null;
    }
}
