/*
 * Reads a ship layout whose first three lines are width, height and value as integers; all later
 * lines are joined with no separator into one character array. Load must run before NextBlock,
 * which hands out one character per call.
 */
using System.IO;
using System;
using Microsoft.Xna.Framework;
namespace DorvaBex.Parse
{
    class ShipFile
    {
        public int width, height, value;
        string FILE_NAME;
        char[] blockList;
        int i = -1;
        public ShipFile(string p)
        {
            FILE_NAME = p;
        }
        public void Load()
        {
            using (StreamReader SR = new StreamReader(TitleContainer.OpenStream(FILE_NAME)))
            {
                string line;
                string blockListTotal = "";
                width = Convert.ToInt32(SR.ReadLine());
                height = Convert.ToInt32(SR.ReadLine());
                value = Convert.ToInt32(SR.ReadLine());
                while ((line = SR.ReadLine()) != null)
                {                    
                    blockListTotal += line;                
                }
                blockList = blockListTotal.ToCharArray();
            }
        }

        public string NextBlock()
        {
            
            // i starts at -1, so each call advances one step; after the last character, or at once
            // for an empty layout (Length - 1 is -1), the empty string marks the end.
            if (i == blockList.Length - 1)
            {
                return "";
            }
            else
            {
                i++;
                return blockList[i].ToString();
            }
        }
        
    }
}
