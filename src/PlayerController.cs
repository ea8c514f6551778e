/*
 * Moves the player one tile at a time on a grid and handles what they pick up. Each frame, when no
 * move is running, input is reduced to its stronger axis and at most one step is allowed every 0.2
 * s. Each step sets the facing and the animator before Move slides the player one tile. Trigger
 * hits with tagged blocks change health or raise a score on the shared LevelManager, update the
 * matching text, and play an animation that BackToIdle clears two seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    public GameObject levelManager;
    public LevelManager managerScript;

    public int maxHealth = 3;

    [Header("Health  bar")]
    public Slider healthSlider;
    public float regenAmount;
    /// <summary>
    /// Starts at maxHealth and only changes in whole steps, so the slider shows whole numbers.
    /// </summary>
    float _currentHealth;

    GameObject player;

    bool isMoving;
    Vector2 input;

    public float walkSpeed = 3f;
    /// <summary>
    /// Earliest Time.time at which another step may start.
    /// </summary>
    float stepTime;
    Vector3 startPos;
    Vector3 endPos;
    float t;

    public GameObject tile;

    public Animator _anim;

    enum Direction
    {
        North,
        East,
        South,
        West,
        Centre
    }
    Direction currentDir;

    public Text FoodText;
    public Text PlayText;
    public Text ChillText;
    public Text ActivityText;

    void Start()
    {
        _anim = GetComponent<Animator>();

        _currentHealth = maxHealth;
    }

    void Update()
    {
        GetInput();
    }

    void GetInput()
    {
        if (!isMoving)
        {
            input = new Vector2(Input.GetAxis("Horizontal") , Input.GetAxis("Vertical"));
     
            // Keeps only the stronger axis: (0.7, -0.3) becomes (0.7, 0). On a tie the vertical
            // axis wins.
            if(Mathf.Abs(input.x) > Mathf.Abs(input.y)){
                input.y = 0;
            } else {
                input.x = 0;
            }

            // The check also fails while the 0.2 s cooldown runs, which sends control to the else
            // branch even with a key held.
            if(input != Vector2.zero && Time.time >= stepTime){
                stepTime = Time.time + 0.2f;

                //change the direction
                if(input.x < 0){
                    currentDir = Direction.West;
                } 

                if(input.x > 0){
                    currentDir = Direction.East;
                }     

                if(input.y < 0){
                    currentDir = Direction.South;
                } 

                if(input.y > 0){
                    currentDir = Direction.North;
                }  

                //set animator input
                switch (currentDir){
                    case Direction.North:
                        break;
                    case Direction.East:
                        _anim.SetInteger("Horizontal",1);
                        break;
                    case Direction.South:
                        break;
                    case Direction.West:
                        _anim.SetInteger("Horizontal",-1);
                        break;
                    case Direction.Centre:
                        _anim.SetInteger("Horizontal",0);
                        break;
                }

                StartCoroutine(Move(transform));
            } else {
                // With no input, or during the cooldown, Centre makes the check below set
                // Horizontal to 0.
                currentDir = Direction.Centre;
            }

            if(currentDir == Direction.Centre){
                    _anim.SetInteger("Horizontal",0);
                }

        }
    }

    public IEnumerator Move(Transform entity){
        //prevent input during movement
        isMoving = true;

        startPos = entity.position;
        t = 0f;

        // Sign turns any axis value into -1, 0 or 1, so a move is always exactly one tile whatever
        // GetAxis smoothing returns. With a tile 1 unit wide and input.x at 0.3, the target is one
        // unit to the right.
        endPos = new Vector3(startPos.x + System.Math.Sign(input.x)*TileSize, startPos.y + System.Math.Sign(input.y)*TileSize, startPos.z);

        while(t < 1f){
            // With walkSpeed 3 the step takes about a third of a second; Lerp clamps t, so the
            // player ends exactly on the tile.
            t += Time.deltaTime * walkSpeed;
            entity.position = Vector3.Lerp(startPos, endPos, t);
            yield return null;
        }

        // Cleared only after the target is reached, so GetInput reads no new input during the
        // step.
        isMoving = false;
        yield return 0;
    }

    public float TileSize{
        //get the size of the prefab
        get{
            // Width of the tile sprite in world units, used as the grid step.
            return tile.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
        }
    }

    void OnTriggerEnter(Collider block){

        // Only the first matching tag acts; blocks with any other tag are ignored.
        if(block.gameObject.CompareTag("Miseroo")){
            _anim.SetBool("hasMiseroo",true);
            Debug.Log("hit Miseroo");
            LoseHealth();
            StartCoroutine(BackToIdle());

        } else if(block.gameObject.CompareTag("Food")){
            //gain health
            GainHealth();
             
            // managerScript must be set, since every collectible writes its score there.
            managerScript.foodScore++;
            FoodText.text = managerScript.foodScore.ToString();
            _anim.SetBool("hasCollected",true);
            StartCoroutine(BackToIdle());
        } else if(block.gameObject.CompareTag("Play")){
            managerScript.playScore++;
            PlayText.text = managerScript.playScore.ToString();
            _anim.SetBool("hasCollected",true);
            StartCoroutine(BackToIdle());
        } else if(block.gameObject.CompareTag("Chill")){
            managerScript.chillScore++;
            ChillText.text = managerScript.chillScore.ToString();
            _anim.SetBool("hasCollected",true);
            StartCoroutine(BackToIdle());
        } else if(block.gameObject.CompareTag("Activity")){
            managerScript.activityScore++;
            ActivityText.text = managerScript.activityScore.ToString();
            _anim.SetBool("hasCollected",true);
            StartCoroutine(BackToIdle());
        }
    }

    /// <summary>
    /// Each hit starts its own timer, and each timer clears both flags. An animation triggered
    /// within two seconds of an earlier hit can therefore be cut short by the earlier timer.
    /// </summary>
    public IEnumerator BackToIdle(){
        yield return new WaitForSeconds(2f);
        Debug.Log("2 seconds passed.");
        _anim.SetBool("hasCollected",false);
        _anim.SetBool("hasMiseroo",false);
    }

    protected void LoseHealth()
    {
        // Game over loads on the hit that takes health to zero.
        if(_currentHealth > 0)
        {
            // From 3 health, the third hit reaches 0 and the scene changes straight away.
            _currentHealth--;
            healthSlider.value = _currentHealth;
        }
        if(_currentHealth <= 0){
            SceneManager.LoadScene("GameOver");
        }
    }

    protected void GainHealth()
    {
        // Health is capped at maxHealth and cannot rise from zero.
        if(_currentHealth > 0 && _currentHealth < maxHealth)
        {
            _currentHealth++;
            healthSlider.value = _currentHealth;
        }
    }
}
