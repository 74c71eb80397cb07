// Stand-in for Unity's matchmaker (UnityEngine.Networking.Match), an online service that cannot be
// had here: matches are kept in this process, and each request answers on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking.Types
{
    /// <summary>
    /// Always reports success and ignores the password, Elo score and request domain arguments. A
    /// created match always answers with the loopback address and port 7777, whereas Unity's
    /// service returns its relay's address and can fail.
    /// </summary>
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
    public enum NodeID : ushort { Invalid = 0 }
}

namespace UnityEngine.Networking.Match
{
    using UnityEngine.Networking.Types;

    public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

    public class MatchInfo
    {
        public string address;
        public int port;
        public NetworkID networkId;
        public NodeID nodeId;
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId;
        public NodeID hostNodeId;
        public string name;
        public int averageEloScore, maxSize, currentSize;
        public bool isPrivate;
    }

    public class NetworkMatch : MonoBehaviour
    {
        static List<MatchInfoSnapshot> matches = new List<MatchInfoSnapshot>();
        static ulong nextId = 1;

        static NetworkMatch() { Engine.Resetting += () => matches.Clear(); }

        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            var snap = new MatchInfoSnapshot { networkId = (NetworkID)nextId++, hostNodeId = (NodeID)1, name = matchName, maxSize = (int)matchSize,
                currentSize = 1, isPrivate = !string.IsNullOrEmpty(matchPassword), averageEloScore = eloScoreForMatch };
            if (matchAdvertise) matches.Add(snap);
            var info = new MatchInfo { address = "127.0.0.1", port = 7777, networkId = snap.networkId, nodeId = snap.hostNodeId };
            return StartCoroutine(Answer(() => callback(true, "", info)));
        }

        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            List<MatchInfoSnapshot> list = matches.Where(m => m.name.Contains(matchNameFilter ?? "") && !(filterOutPrivateMatchesFromResults && m.isPrivate))
                .Skip(startPageNumber * resultPageSize).Take(resultPageSize).ToList();
            return StartCoroutine(Answer(() => callback(true, "", list)));
        }

        System.Collections.IEnumerator Answer(Action a)
        {
            yield return null;
            a();
        }
    }
}
