using UnityEngine;

/// <summary>Destroys its object liveTime seconds after it was made (never while negative).</summary>
public class Autodestroy : MonoBehaviour
{
    public float liveTime = -1f;

    private float _bornTime;

    private void Awake()
    {
        _bornTime = Time.time;
    }

    private void Update()
    {
        if (liveTime >= 0f && Time.time >= _bornTime + liveTime)
        {
            Destroy(gameObject);
        }
    }
}
