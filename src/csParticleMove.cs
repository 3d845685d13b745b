/*
 * Moves its object along its local back axis by speed units every frame.
 */
using UnityEngine;

/// <summary>
/// Particleを前に進める
/// </summary>
public class csParticleMove : MonoBehaviour
{
    public float speed = 0.1f;
    void Update()
    {
        // 指定した速度で前進
        transform.Translate(Vector3.back * speed);
    }
}
