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

        // The start rotation is a random 0 to 359 360ths of one second's turn, so the default speed
        // starts at 0 to 359 degrees.
        if (randomOffset)
            myTrans.Rotate(rotateSpeed * (UnityEngine.Random.Range(0, 360) / 360f));
    }

    // Update is called once per frame
    void Update()
    {
        // Scaled by frame time, so rotateSpeed is in degrees per second; the default is one turn
        // per second about z.
        myTrans.Rotate(rotateSpeed * Time.deltaTime, space);
    }
}
