/*
 * Keeps a block falling in a loop and gives it a new look and tag each time. The stickers array
 * only supplies sprite and tag pairs: one is picked at random and copied onto the block at start
 * and after every fall, and that tag decides how the player reacts. Update starts a new fall
 * whenever none is running, and each fall picks the column for the next one. When the player
 * touches the block, a copy spawns at a random column and this block is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlockBehaviour : MonoBehaviour
{
    //level manager stuff
    public GameObject levelManager;
    public LevelManager managerScript;

    public PlayerController playerScript;

    public GameObject block;
    public GameObject tile;

    public SpriteRenderer[] stickers;
    int i_sticker;

    public Vector3 origPos;
    public Vector3 startPos;
    public Vector3 endPos;
    bool isTumbling;
    float t;
    public float fallSpeed;

    int randomInt;

    void Start(){
        startPos = block.transform.position;
        origPos = block.transform.position;
        // Range with int arguments excludes the upper bound, so any sticker index can come up; an
        // empty array would make the next line throw.
        i_sticker = UnityEngine.Random.Range(0,stickers.Length);
        block.GetComponent<SpriteRenderer>().sprite = stickers[i_sticker].sprite;
        block.tag = stickers[i_sticker].tag;
        Debug.Log("block tag: " +block.tag);
    }

    void Update()
    {
        if(!isTumbling){
            // Tumble sets isTumbling before its first yield, so only one fall runs at a time.
            StartCoroutine(Tumble(block.transform));
        }

    }

    void OnTriggerEnter(Collider other){
          if(other.gameObject.CompareTag("Player")){
            SpawnNewBlock();
            Destroy(block);
            Debug.Log("hit");
          }
    }

    public float TileSize{
        //get the size of the prefab
        get{
            return tile.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        }
    }

    public IEnumerator Tumble(Transform entity){
        //prevent movement during falling
        isTumbling = true;
        t = 0f;
        endPos = new Vector3(startPos.x , startPos.y - 10, startPos.z);

        while(t < 1f){
            t += Time.deltaTime * fallSpeed;
            // Lerp clamps t to 1, so the last frame lands exactly on endPos even when t
            // overshoots.
            entity.position = Vector3.Lerp(startPos, endPos, t);
            yield return null;
        }
        isTumbling = false;

        //random number generators
        randomInt = UnityEngine.Random.Range(-3,4);
        Debug.Log(randomInt.ToString());

        // randomInt runs from -3 to 3; with a 1.28-unit tile and randomInt 2, the next drop starts
        // at x = 2.56. The block stays at the bottom until the next Tumble's first frame moves it
        // here.
        startPos = new Vector3 (randomInt*TileSize, origPos.y , origPos.z);
        i_sticker = UnityEngine.Random.Range(0,stickers.Length);
        Debug.Log("i sticker: " + i_sticker.ToString());
        
        block.GetComponent<SpriteRenderer>().sprite = stickers[i_sticker].sprite;
        block.tag = stickers[i_sticker].tag;
        Debug.Log("block tag: " +block.tag);

        yield return 0;
    }

    public void SpawnNewBlock(){
        randomInt = UnityEngine.Random.Range(-3,4);
        Debug.Log(randomInt.ToString());

        // Uses the same column rule as Tumble but keeps the position local, so this block's own
        // next drop is not changed.
        Vector3 _startPos = new Vector3 (randomInt*TileSize, origPos.y , origPos.z);
        GameObject go = Instantiate(block);

        i_sticker = UnityEngine.Random.Range(0,stickers.Length);
        Debug.Log("i sticker: " + i_sticker.ToString());
        go.GetComponent<SpriteRenderer>().sprite = stickers[i_sticker].sprite;
        go.tag = stickers[i_sticker].tag;
        Debug.Log("newblock tag: " +go.tag);
        go.transform.position = _startPos;
    }
}
