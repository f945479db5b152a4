using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class Arrow : MonoBehaviour
{
    public float speed = 20f;
    public float lifeTime = 2f;

    private Vector3 direction;
    private string id;
    private bool isPlayer;
    private string playerId;

    /// <summary>
    /// Sends the arrow along direction. Only the local player's arrows report their hits, so each hit
    /// reaches the server once.
    /// </summary>
    public void Fly(Vector3 direction, string id, bool isPlayer, string playerId)
    {
        this.direction = direction;
        this.id = id;
        this.isPlayer = isPlayer;
        this.playerId = playerId;
        Destroy(gameObject, lifeTime);
    }

    void Update()
    {
        transform.position = transform.position + direction * speed * Time.deltaTime;
    }

    void OnTriggerEnter(Collider other)
    {
        ThirdPersonUserControl player = other.GetComponent<ThirdPersonUserControl>();
        BotManager bot = other.GetComponent<BotManager>();
        if (player != null) {
            // the arrow starts inside its shooter
            if (player.Id == playerId) return;
            if (isPlayer) MyNetworkManager.ArrowAttach(id, player.Id);
        } else if (bot != null && isPlayer) {
            MyNetworkManager.HittedBotTarget(bot.Id, bot.Level);
        }
        Destroy(gameObject);
    }
}
