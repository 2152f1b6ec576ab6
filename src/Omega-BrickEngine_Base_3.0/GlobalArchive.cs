/*
 * AchievementData is a singleton that is loaded on first use. It is kept in PlayerPrefs through
 * InternalData under "[AchievementData]" and holds achievement infos by ID plus a list of
 * exhibited IDs. GetInstance loads the stored copy, or makes an empty one when nothing loads.
 * Adding or removing an exhibit saves at once, while SetAchievementInfo changes only memory until
 * Save is called.
 */
using System.Collections.Generic;

public class GlobalArchive
{
    public class AchievementData
    {
        private static AchievementData instance;
        public Dictionary<string, AchievementSystem.AchievementInfo> aiDic = new Dictionary<string, AchievementSystem.AchievementInfo>();
        public List<string> eaiList = new List<string>();

        public void SetAchievementInfo(AchievementSystem.AchievementInfo ai)
        {
            if (ai == null || ai.id == null)
            {
                return;
            }

            if (aiDic.ContainsKey(ai.id))
            {
                aiDic[ai.id] = ai;
            }
            else
            {
                aiDic.Add(ai.id, ai);
            }
        }

        public AchievementSystem.AchievementInfo GetAchievementInfo(string id)
        {
            if (aiDic.ContainsKey(id))
            {
                return aiDic[id];
            }

            return null;
        }
        public Dictionary<string, AchievementSystem.AchievementInfo>.ValueCollection GetAllAchievementInfo()
        {
            return aiDic.Values;
        }
        public string Save()
        {
            // Assigns the shared XJson.lpcr a resolver built from these property names before
            // saving; it stays assigned after the call.
            XJson.lpcr = new XJson.LimitPropsContractResolver(new string[] { "eaiList", "aiDic", "id", "value", "isUnlock" }, true);
            return InternalData.Save("[AchievementData]", this);
        }
        /// <summary>
        /// Sends the JSON that Save returns, which is null when the PlayerPrefs write failed.
        /// </summary>
        public void ServerSave()
        {
            GameArchive.ServerSave("[AchievementData]", Save());
        }
        private static void Load()
        {
            if (instance == null)
            {
                instance = InternalData.Load<AchievementData>("[AchievementData]");
                if (instance == null)
                {
                    instance = new AchievementData();

                }
            }
        }

        /// <summary>
        /// An ID already in the list is ignored, so each exhibit appears at most once.
        /// </summary>
        public static void AddExhibit(AchievementSystem.AchievementInfo ai)
        {
            List<string> l = GetInstance().eaiList;

            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].Equals(ai.id))
                {
                    return;
                }
            }
            l.Add(ai.id);

            GetInstance().Save();
        }

        /// <summary>
        /// Removes only the first matching ID and saves only when something was removed.
        /// </summary>
        public static void RemoveExhibit(AchievementSystem.AchievementInfo ai)
        {
            List<string> l = GetInstance().eaiList;
            for (int i = 0; i < l.Count; i++)
            {
                if (l[i].Equals(ai.id))
                {
                    l.RemoveAt(i);
                    GetInstance().Save();
                    return;
                }
            }
        }

        public static AchievementData GetInstance()
        {
            Load();
            return instance;
        }
    }
}
