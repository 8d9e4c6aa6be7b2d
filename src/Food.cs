/*
 * Food piece: on spawn it gets a small upward impulse with some randomness and a random spin, and
 * it destroys itself on touching a collider tagged Pigeon.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Food : MonoBehaviour
{
    private Rigidbody rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    void Start()
    {
        rb.AddForce(Vector3.up * 0.2f + Random.insideUnitSphere*0.1f, ForceMode.Impulse);
        rb.angularVelocity = Random.insideUnitSphere * 2f;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag("Pigeon"))
        {
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
