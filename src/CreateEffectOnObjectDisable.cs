using UnityEngine;

/// <summary>Plays an effect where its object was when the object is disabled or destroyed.</summary>
public class CreateEffectOnObjectDisable : MonoBehaviour
{
    public string effect;

    private void OnDisable()
    {
        // Not while the scene itself goes away.
        if (Singleton<EffectManager>.instance != null)
        {
            EffectManager.CreateFxEffect<Transform>(effect, EffectManager.instance.trans, transform.position, transform.rotation);
        }
    }
}
