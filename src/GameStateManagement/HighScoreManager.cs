/*
 * Keeps a top-score table as two parallel lists of names and scores, loaded from the save device
 * when constructed and written back by Write. AddScore inserts in descending order and caps both
 * lists at five entries, and Read formats limit rows as numbered text. The file stores each entry
 * as a name line followed by a score line. Errors while loading or saving are caught and ignored.
 */
using System;
using System.Collections.Generic;
using EasyStorage;
using System.IO;

namespace GameStateManagement
{
    class HighScoreManager
    {
        /// <summary>
        /// Names and Scores stay aligned: index i in each belongs to the same entry, and each
        /// change inserts or removes at the same index in both.
        /// </summary>
        List<String> Names = new List<String>();
        List<int> Scores = new List<int>();
        /// <summary>
        /// limit sets how many pairs the constructor reads and how many rows Read prints; AddScore
        /// caps at five whatever its value.
        /// </summary>
        public int limit = 5;

        public HighScoreManager()
        {
            //Read in the High score file;
            try
            {
                if (Global.SaveDevice.FileExists(Global.containerName, Global.fileName_HighScore))
                {
                    Global.SaveDevice.Load(
                        Global.containerName,
                        Global.fileName_HighScore,
                        delegate(Stream stream)
                        {
                            using (StreamReader sr = new StreamReader(stream))
                            {
                                // Reads limit pairs even from a short file; past the end ReadLine
                                // returns null, giving a null name and, through Convert.ToInt32, a
                                // score of 0.
                                for (int i = 1; i <= limit; i++)
                                {
                                    Names.Add(sr.ReadLine());
                                    Scores.Add(Convert.ToInt32(sr.ReadLine()));
                                }
                            }
                        });
                }
            }
            catch
            {
            }
        }
        public String Read()
        {
            String str = "";

            // Rows past the end of shorter lists show as empty.
            for (int x = 0; x <= limit - 1; x++)
            {
                // Only the last row omits the trailing newline; with limit 5 and one entry of 900
                // by X, the text starts "1. 900cr. with a X" and rows 2 to 5 read "<empty>".
                if (x != limit - 1)
                {
                    // Checking x against Scores.Count first keeps Names[x] from being read past
                    // the list's end; a null or empty name also shows as empty.
                    if (x >= Scores.Count || Names[x] == null || Names[x] == "")
                    {
                        str += (x + 1).ToString() + ".  <empty>\n";
                    }
                    else
                    {
                        str += (x + 1).ToString() + ". " + Scores[x].ToString() + "cr. with a " + Names[x] + "\n";
                    }
                }
                else
                {
                    if (x >= Scores.Count || Names[x] == null || Names[x] == "")
                    {
                        str += (x + 1).ToString() + ".  <empty>";
                    }
                    else
                    {
                        str += (x + 1).ToString() + ". " + Scores[x].ToString() + "cr. with a " + Names[x];
                    }
                }
            }
            return str;
        }
        public void Write()
        {
            try
            {
                //Write High score file
                if (Global.SaveDevice.IsReady)
                {
                    // Writes every entry in the lists, not just limit of them, and writes nothing
                    // when the device is not ready.
                    Global.SaveDevice.Save(Global.containerName, Global.fileName_HighScore, delegate(Stream stream)
                    {
                        using (StreamWriter sw = new StreamWriter(stream))
                        {
                            for (int i = 0; i <= Names.Count - 1; i++)
                            {
                                sw.WriteLine(Names[i]);
                                sw.WriteLine(Scores[i].ToString());
                            }
                        }
                    });
                }
            }
            catch { }
        }
        public void AddScore(String name, int score)
        {
            // limit is forced to 5 only for this call and restored at the end, so the cap does not
            // depend on the current limit.
            int temp = limit;
            limit = 5;

            if (Scores.Count > 0)
            {
                // A table shorter than limit takes a lower score at its end.
                for (int j = 0; j <= limit - 1; j++)
                {
                    // Inserts at the first slot whose score is not higher, so a tie goes ahead of
                    // the existing entry: adding 700 to [900, 500] stops at j = 1, giving [900,
                    // 700, 500]. When five scores are held and all beat the new one, nothing is
                    // inserted.
                    if (j == Scores.Count || score >= Scores[j])
                    {
                        Scores.Insert(j, score);
                        // Once the list holds limit + 1 items, removing index limit drops the
                        // lowest to keep the size fixed.
                        if (Scores.Count > limit) Scores.RemoveAt(limit);

                        Names.Insert(j, name);
                        if (Names.Count > limit) Names.RemoveAt(limit);
                        break;
                    }
                }
            }
            else
            {
                Scores.Add(score);
                Names.Add(name);
            }
            limit = temp;
        }

    }
}
