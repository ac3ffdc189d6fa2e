/*
 * Moves a follower toward a target, first the player and later an object tagged Mother once its
 * trigger is touched. FixedUpdate turns it gradually toward the target, moves it forward at
 * move_speed and caps its height at 102. A once-per-second coroutine stops it near the player and
 * restores the player's speed farther off; touching the player also freezes it until the player
 * leaves. After it meets the Mother, cr_Check waits until it is close enough, then completes the
 * mission one second later.
 */
using UnityEngine;
using System.Collections;


public class FollwingAnimals : MonoBehaviour
{
    public float move_speed;
    public bool out_of_range_;
    /// <summary>
    /// Setting the property also sets the animator's Walk flag; writing the public field directly
    /// does not.
    /// </summary>
    public bool out_of_range { 
        get { 
            return out_of_range_; 
        } 
        set { 
            out_of_range_ = value; 
            anim.SetBool("Walk", out_of_range_); 
        } 
    }
    public float distance;
    private Transform myTransform;
    public Animator anim;

    public Transform MyTransform
    {
        get
        {
            if (myTransform == null)
            {
                myTransform = GetComponent<Transform>();
            }
            return myTransform;
        }
    }
    public Vector3 position { 
        get { 
            return MyTransform.position; 
        } 
        set {
            MyTransform.position = value;
        } 
    }
    public Transform target;
    private Quaternion target_rotation;
    public float Sqr_Range = 16f;
    public float rotation_speed = 2f;
    public bool TofindMother;

    void Start()
    {
        target = MainConroller.Instance.player.transform;
        StartCoroutine(cr_CheckRange());
        move_speed = MainConroller.Instance.player.base_speed * MainConroller.Instance.player.speed_multipler;
    }

    IEnumerator cr_CheckRange()
    {
        WaitForSeconds wfs = new WaitForSeconds(1);
        while (true)
        {
            yield return wfs;
            if (TofindMother== false)
            {

            // Squared distance avoids a root; the cached field is read directly, so it relies on
            // MyTransform having been called first, which FixedUpdate does.
            distance = Vector3.SqrMagnitude(target.position - myTransform.position);

            // With Sqr_Range 16 the follower halts within 4 units of the target and moves at the
            // player's speed beyond that.
            if (distance > Sqr_Range)
            {
                move_speed = MainConroller.Instance.player.base_speed * MainConroller.Instance.player.speed_multipler;
            }
            else
            {
                move_speed = 0;
            }

            }
        }
    }
    void FixedUpdate()
    {
        target_rotation = Quaternion.LookRotation(target.position - transform.position);
        transform.rotation = Quaternion.Slerp(transform.rotation, target_rotation, Time.fixedDeltaTime * rotation_speed);

        // Moves along its own forward axis, so the heading from the slerp above sets the
        // direction.
        MyTransform.Translate(0, 0, move_speed * Time.fixedDeltaTime);

        if (position.y > 102)
        {
            position = new Vector3(position.x, 102, position.z);
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.CompareTag("Mother"))
        {
            // With this set, the range coroutine stops changing move_speed.
            TofindMother = true;
            rotation_speed = 2;
            target = coll.transform;
            StopCoroutine(cr_CheckRange());
            StartCoroutine(cr_Check());
        }

        if (coll.gameObject.CompareTag("Player"))
        {
            // Touching the player freezes movement and turning; OnTriggerExit restores both.
            move_speed = 0;
            rotation_speed = 0;
        }


    }
    void OnTriggerExit(Collider coll)
    {
        if (coll.gameObject.CompareTag("Player"))
        {
            move_speed = PlayerController.Instance.base_speed * PlayerController.Instance.speed_multipler;
            rotation_speed = 2;
        }
    }
    IEnumerator cr_Check()
    {
        // Waits while the player holds it (rotation 0) and until the squared distance falls within
        // (speed/rotation)^2 + 1; speed 8 and rotation 2 give a threshold of 17, about 4.1 units.
        while (rotation_speed == 0 || Vector3.SqrMagnitude(target.position - transform.position) > move_speed / rotation_speed * (move_speed / rotation_speed) + 1)
        {
            Debug.Log("Checking");
            yield return null;
        }
        yield return null;
       
        // Invoke looks the method up by name, so renaming inv_Complete breaks this call.
        Invoke("inv_Complete", 1);
    }

    void inv_Complete()
    {
        Debug.Log("inv_Complete");
        MainConroller.Instance.task_controller.CompleteMission();
    }
}
