using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's textures by id (avatars, icons), made once and kept. The images are the renderer's;
/// here a texture holds its id as its name.
/// </summary>
public class TextureManager : Singleton<TextureManager>
{
    private readonly Dictionary<string, Texture2D> _textures = new Dictionary<string, Texture2D>();

    public Texture2D GetTexture(string id)
    {
        Texture2D texture;
        if (!_textures.TryGetValue(id, out texture))
        {
            texture = new Texture2D(128, 128, TextureFormat.RGB24, false);
            texture.name = id;
            _textures[id] = texture;
        }
        return texture;
    }
}
