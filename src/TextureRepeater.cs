/*
 * Tiles a material to fit the object's size and, when a speed is set, scrolls its texture offset
 * each frame.
 */
using UnityEngine;

public class TextureRepeater : MonoBehaviour {
    public float speedX;
    public float speedY;
    public float value = 4f;

    private Vector2 TS;
    private Vector2 SS;
    private Vector2 TSnext;
    private Material Mat;

    private float newX;
    private float newY;

    void Start () {
        Mat = GetComponent<Renderer>().material;
        TS = GetComponent<Renderer>().material.mainTextureOffset;
        SS = GetComponent<Renderer>().material.mainTextureScale;
        if (value != 0) {
            // Tiling is the local X and Z scale divided by value, so a 20 by 8 object with value 4
            // gets 5 by 2 tiles; a value of 0 leaves the tiling as it is.
            SS.x = transform.localScale.x / value;
            SS.y = transform.localScale.z / value;
            GetComponent<Renderer>().material.mainTextureScale = SS;
        }
    }

    void Update () {
        if (speedX != 0 || speedY != 0) {
            newX = TS.x + speedX;
            newY = TS.y + speedY;
            TSnext = new Vector2(newX, newY);
            if (newX > 20 || newY > 20) {
                TS.x = 1;
                TS.y = 1;
                Mat.mainTextureOffset = new Vector2(1, 1);
            }
            else {
                // A Lerp toward TS plus speed by deltaTime moves the offset speed units per
                // second; for example, speed 0.5 with 0.02 s frames adds 0.01 per frame.
                TS = Vector2.Lerp(TS, TSnext, Time.deltaTime);
                Mat.mainTextureOffset = TS;
            }
        }
    }
}
