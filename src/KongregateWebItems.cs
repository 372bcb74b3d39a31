/*
 * A static table of whole-number prices keyed by full store product identifier. Indexing it with
 * an unlisted id throws KeyNotFoundException, while TryGetValue returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class KongregateWebItems
{
    public static Dictionary<string, int> Prices = new Dictionary<string, int> {
        { "com.telletro.bulletboy.t01_hard", 10 },
        { "com.telletro.bulletboy.t01_perm_turkey", 10 },
        { "com.telletro.bulletboy.t01_soft", 10 },
        { "com.telletro.bulletboy.t03_hard", 30 },
        { "com.telletro.bulletboy.t04_soft", 40 },
        { "com.telletro.bulletboy.t05_perm", 50 },
        { "com.telletro.bulletboy.t10_hard", 100 },
        { "com.telletro.bulletboy.t10_soft", 100 },
        { "com.telletro.bulletboy.t20_hard", 200 },
        { "com.telletro.bulletboy.t20_soft", 200 },
        { "com.telletro.bulletboy.t40_hard", 400 },
        { "com.telletro.bulletboy.t40_soft", 400 },
        { "com.telletro.bulletboy.t56_hard", 560 },
        { "com.telletro.bulletboy.t56_soft", 560 }
    };
}
