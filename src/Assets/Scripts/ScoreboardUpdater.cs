/*
 * Counts kills per attacker name in a static dictionary on the server and sends the whole board to
 * every client. Each client's RPC rewrites its Text from scratch. The board is sent sorted by
 * descending score, as two parallel arrays of names and scores.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class ScoreboardUpdater : NetworkBehaviour
{
    public Text Board;

    //The one board that the server keeps for all players
    static Dictionary<string, int> Scores = new Dictionary<string, int>();

    [Command]
    public void CmdAddScore(string attacker)
    {
        Scores.TryGetValue(attacker, out int score);
        Scores[attacker] = score + 1;
        KeyValuePair<string, int>[] best = Scores.OrderByDescending(s => s.Value).ToArray();
        RpcShowBoard(best.Select(s => s.Key).ToArray(), best.Select(s => s.Value).ToArray());
    }

    [ClientRpc]
    void RpcShowBoard(string[] names, int[] scores)
    {
        Board.text = "";
        for (int i = 0; i < names.Length; i++)
            Board.text += names[i] + ": " + scores[i] + "\n";
    }
}
