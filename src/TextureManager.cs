using System.Collections.Generic;
using UnityEngine;

/// <summary>The game's textures by id, each made once and kept.</summary>
public class TextureManager : Singleton<TextureManager>
{
    private readonly Dictionary<string, Texture2D> _textures = new Dictionary<string, Texture2D>();

    public Texture2D GetTexture(string id)
    {
        Texture2D texture;
        if (!_textures.TryGetValue(id, out texture))
        {
            texture = new Texture2D(128, 128, TextureFormat.RGB24, false) { name = id };
            _textures[id] = texture;
        }
        return texture;
    }
}
