/*
 * Gives the Cloth on this object every SphereCollider found on objects tagged "ClothCollider",
 * either at Start when setupOnStart is set or whenever SetUp is called.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TeldaLin
{
public class ClothGate : MonoBehaviour
{

    public Cloth cloth;
    public SphereCollider[] clothColliders;
    public bool setupOnStart;
    public void Start()
    {
        if (setupOnStart)
        {
            SetUp();
        }
    }

    public void SetUp()
    {
        // Replaces any cloth assigned in the inspector.
        cloth = GetComponent<Cloth>();
        if (cloth != null)
        {
            var clothCollider = GameObject.FindGameObjectsWithTag("ClothCollider");
            var sphereColliders = new List<SphereCollider>();
            foreach (var collider in clothCollider) {
                var col = collider.GetComponent<SphereCollider>();
                if (col != null) {
                    sphereColliders.Add(col);
                }
            }

            clothColliders = new SphereCollider[sphereColliders.Count];
            var capsuleColliders = new ClothSphereColliderPair[sphereColliders.Count];
            int index = 0;
            foreach (var collider in sphereColliders) {
                clothColliders[index] = collider;
                // Each pair holds a single sphere, so the cloth collides with plain spheres rather
                // than capsules, and clothColliders keeps the same colliders in the same order.
                capsuleColliders[index] = new ClothSphereColliderPair(collider);
                index++;
            }

            cloth.sphereColliders = capsuleColliders;
        }
    }
}
}
