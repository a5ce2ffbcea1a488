/*
 * Base of the attacks. Start and Update hand over to OnStart and OnUpdate; FireAttack may be called
 * every frame and fires OnFireAttack at most once every cooldown seconds.
 */
using UnityEngine;

public abstract class Attack : MonoBehaviour
{
    public float cooldown = 1f;

    private float cooldownTimer;

    private void Start()
    {
        cooldownTimer = cooldown;
        OnStart();
    }

    private void Update()
    {
        cooldownTimer += Time.deltaTime;
        OnUpdate();
    }

    public void FireAttack()
    {
        if (cooldownTimer >= cooldown)
        {
            cooldownTimer = 0f;
            OnFireAttack();
        }
    }

    protected abstract void OnStart();

    protected abstract void OnUpdate();

    protected abstract void OnFireAttack();
}
