/*
 * Keeps a score for each player id and rebuilds the leaderboard texts from scratch after every
 * change. MyNetworkManager calls UpdatePlayer whenever a player joins, scores or leaves. Entries
 * count as present only while their id is also in MyNetworkManager.players, whose objects supply
 * the display names.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;

public class ScoreManager : MonoBehaviour
{
    public Text leadersboard;
    public Text leadersboardScore;
    public Text myScoreAndRank;
    private Dictionary<string, int> Leadersboard = new Dictionary<string, int>();

    private string myId;

    public int maxPlayerCount = 10;

    public void UpdatePlayer(string id, int newScore)
    {
        // An id missing from players means the player left, so any score passed in, such as -1,
        // only triggers removal.
        if (!MyNetworkManager.players.ContainsKey(id)) {
            Leadersboard.Remove(id);
            UpdateLeadersBoard();
            return;
        }


        if (Leadersboard.ContainsKey(id))
        {
            Leadersboard[id] = newScore;
        }
        else {
            Leadersboard.Add(id, newScore);
        }

        UpdateLeadersBoard();
    }

    public void UpdateLeadersBoard() {
        leadersboard.text = string.Empty;
        leadersboardScore.text = string.Empty;
        var rank = 1;
        int countPlayer = Leadersboard.Count;
        // Sorts by score, highest first. OrderByDescending is stable, so ties keep the
        // dictionary's enumeration order.
        var leadersboards = Leadersboard.OrderByDescending(key => key.Value);
        foreach (KeyValuePair<string, int> leadersboardItem in leadersboards)
        {
            // Only the first maxPlayerCount ranks are listed. With 10, ranks 11 and beyond are
            // hidden, but their own rank is still reported.
            if(maxPlayerCount >= rank) {
                GameObject player = MyNetworkManager.players[leadersboardItem.Key];
                string name = player.GetComponent<ThirdPersonUserControl>().Name;
                leadersboard.text += "#"+ rank + "\t" + name + "\n";
                leadersboardScore.text += leadersboardItem.Value + "\n";
            }
           

            if (leadersboardItem.Key.Equals(myId)) {
                myScoreAndRank.text = "My Score:\t" + leadersboardItem.Value + "\n";
                // countPlayer counts every entry, including players hidden by the row limit.
                myScoreAndRank.text += "My rank:\t" + rank + " of " + countPlayer;
            }

            rank++;
        }
    }

    public void SetMyId(string id) {
        myId = id;
    }
}
