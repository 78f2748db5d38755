using System.Collections.Generic;
using UnityEngine;

/// <summary>The game's textures (avatars, icons) as its scene holds them, found by id (their name).</summary>
public class TextureManager : Singleton<TextureManager>
{
    public List<Texture2D> textures = new List<Texture2D>();

    public Texture2D GetTexture(string id)
    {
        Texture2D texture = textures.Find(t => t.name == id);
        if (texture == null)
        {
            throw new KeyNotFoundException("No texture " + id);
        }
        return texture;
    }
}
