using System;
using UnityEngine;

public class SpriteRotator : MonoBehaviour
{
    [SerializeField]
    private Vector3 rotateSpeed = new Vector3(0, 0, -360);

    [SerializeField]
    private bool randomOffset;
    [SerializeField]
    private Space space;

    private Transform myTrans;

    // Use this for initialization
    void Start()
    {
        myTrans = transform;

        // The integer Random.Range gives 0 to 359, and the start rotation is rotateSpeed times
        // that count.
        if (randomOffset)
            myTrans.Rotate(rotateSpeed * UnityEngine.Random.Range(0, 360));
    }

    // Update is called once per frame
    void Update()
    {
        // Scaled by frame time, so rotateSpeed is in degrees per second; the default is one turn
        // per second about z.
        myTrans.Rotate(rotateSpeed * Time.deltaTime, space);
    }
}
