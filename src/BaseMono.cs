using UnityEngine;

/// <summary>
/// Base component whose Unity messages are public virtual, so MonoComponent can override them and
/// add its callbacks. The engine finds these by name, as it finds any message; the bodies here do
/// nothing.
/// </summary>
public class BaseMono : MonoBehaviour
{
    public virtual void FixedUpdate()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void OnTriggerEnter2D(Collider2D c)
    {
    }

    public virtual void OnBecameInvisible()
    {
    }

    public virtual void OnDrawGizmos()
    {
    }
}
