/*
 * Keeps the last navigation path of each robber type in a static list and restores robbers after a
 * level loads. SaveLastPath stores node names. GetPath turns them back into NavNode objects found
 * in the scene. PathInfo converts an entry to and from a semicolon-separated string.
 * OnLevelWasLoaded or DequeueBailPopup sets restoreRobbers, and the next Update with an
 * InventoryManager present does three things: it raises bail popups, sets m_employmentSecured from
 * the level's required types, and shows accomplices that are required or have a saved path.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NavPathSaver : MonoBehaviour
{
    [Serializable]
    public class PathInfo
    {
        public string name;
        public RobberInfo.ACCOMPLICE_TYPE type;
        public List<string> lastPath;

        /// <summary>
        /// Parses "TYPE;step;step;", matching the type case-insensitively and prefixing each step
        /// with "NavNode": "LEADER;12;13;" gives LEADER with NavNode12, NavNode13; name stays null.
        /// </summary>
        public static PathInfo FromString(string str)
        {
            if (str == null || str.Length < 1)
            {
                return null;
            }

            PathInfo path = new PathInfo();
            int separatorIndex = str.IndexOf(";");

            string type = str.Substring(0, separatorIndex);
            path.type = (RobberInfo.ACCOMPLICE_TYPE)Enum.Parse(typeof(RobberInfo.ACCOMPLICE_TYPE), type, true);
            str = str.Substring(separatorIndex + 1);

            separatorIndex = 0;
            path.lastPath = new List<string>();

            // The > 0 test stops at an empty step, and any text after the last ";" is dropped.
            while ((separatorIndex = str.IndexOf(";")) > 0)
            {
                string step = str.Substring(0, separatorIndex);
                path.lastPath.Add("NavNode" + step);
                str = str.Substring(separatorIndex + 1);
            }

            return path;
        }

        public static PathInfo FromRobber(Robber robber)
        {
            PathInfo pathInfo = new PathInfo();
            pathInfo.name = robber.name;
            pathInfo.type = robber.robberType;
            pathInfo.lastPath = new List<string>();

            foreach (NavNode node in robber.NavNodeList)
            {
                pathInfo.lastPath.Add(node.name);
            }

            return pathInfo;
        }

        /// <summary>
        /// Substring(7) strips the seven-character "NavNode" prefix, so LEADER with NavNode12,
        /// NavNode13 gives "LEADER;12;13;". Declared without override, this hides object.ToString
        /// and runs only through a PathInfo-typed reference.
        /// </summary>
        public string ToString()
        {
            string str = String.Empty;
            str += type.ToString();
            str += ";";

            foreach (string path in lastPath)
            {
                string step = path.Substring(7);
                str += step;
                str += ";";
            }

            return str;
        }
    }

    /// <summary>
    /// Static, so the list is shared by all instances and outlives any one of them.
    /// </summary>
    private static List<PathInfo> savedPaths = new List<PathInfo>();

    private bool restoreRobbers = false;
    private bool bailPopupCreated = false;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The pass runs once per request; restoreRobbers is cleared at its end.
        if (restoreRobbers && InventoryManager.Get())
        {
            GameObject[] accObjs = GameObject.FindGameObjectsWithTag("ROBBER");
            List<Robber> gatheredRobbers = new List<Robber>();
            bailPopupCreated = false;

			foreach(GameObject accObj in accObjs)
			{
				Robber a = accObj.GetComponent<Robber>();
				if (!a)
                {
                    continue;
                }

	            // Each arrested LEADER gets a popup here; once any popup is raised, the
	            // required-robber pass below raises no more.
	            if(a.robberType == RobberInfo.ACCOMPLICE_TYPE.LEADER && a.GetInfo().IsArrested)
	            {
                    PopupCreator.CreateBailAccomplice(a.GetInfo(), true);
                    bailPopupCreated = true;   // bailing out one accomplice
	            }
			}
			
            string missionString = string.Empty;
            List<RobberInfo.ACCOMPLICE_TYPE> requiredRobbers = MissionManager.Get().GetRequiredAccomplices(Application.loadedLevelName, out missionString);
            foreach (GameObject accObj in accObjs)
            {
                Robber accomplice = accObj.GetComponent<Robber>();
                if (!accomplice)
                {
                    continue;
                }

                // Required robbers are marked secured; an arrested one gets a popup only if none
                // was raised in this pass and is otherwise left hidden, while a free one is shown.
                if (requiredRobbers.Contains(accomplice.robberType))
                {
                    accomplice.GetInfo().m_employmentSecured = true;
                    if (accomplice.GetInfo().IsArrested && !bailPopupCreated)
                    {
                        PopupCreator.CreateBailAccomplice(accomplice.GetInfo(), true);
                        bailPopupCreated = true;   // bailing out one accomplice
                    }
                    else if (!accomplice.GetInfo().IsArrested)
                    {
                        gatheredRobbers.Add(accomplice);
                    }
                    continue;
                }

                // Robbers that are not required are unsecured and shown only if some saved path
                // has their type.
                if (accomplice.GetInfo() != null)
                {
                    accomplice.GetInfo().m_employmentSecured = false;
                }

                foreach (PathInfo path in savedPaths)
                {
                    if (accomplice.robberType == path.type)
                    {
                        gatheredRobbers.Add(accomplice);
                        break;
                    }
                }
            }

            foreach (Robber robber in gatheredRobbers)
            {
                if ((robber) && (robber.IsAccomplice))
                    robber.Show();
            }
            restoreRobbers = false;
        }
    }

    /// <summary>
    /// Missing names and objects without a NavNode are skipped, so the result can be shorter than
    /// the saved list.
    /// </summary>
    private List<NavNode> RecreatePath(List<string> nodeNames)
    {
        List<NavNode> nodes = new List<NavNode>();

        foreach (string nodeName in nodeNames)
        {
            GameObject go = GameObject.Find(nodeName);
            if (go)
            {
                NavNode navNode = go.GetComponent<NavNode>();
                if (navNode)
                {
                    nodes.Add(navNode);
                }
            }
        }
        return nodes;
    }

    /// <summary>
    /// Needs both name and type to match; returns null when no entry does.
    /// </summary>
    public List<NavNode> GetPath(string navigatorName, RobberInfo.ACCOMPLICE_TYPE robberType)
    {
        foreach (PathInfo path in savedPaths)
        {
            if (path.name == navigatorName && path.type == robberType)
            {
                return RecreatePath(path.lastPath);
            }
        }
        return null;
    }

    public void SaveLastPath(string navigatorName, RobberInfo.ACCOMPLICE_TYPE robberType, List<NavNode> path)
    {
        // Entries are keyed by type alone, so saving a type already present replaces that entry,
        // name included, leaving at most one path per type.
        int index = -1;
        for (int i = 0; i < savedPaths.Count; i++)
        {
            if (savedPaths[i].type == robberType)
            {
                index = i;
                break;
            }
        }

        PathInfo newPath = new PathInfo();
        newPath.name = navigatorName;
        newPath.type = robberType;
        newPath.lastPath = new List<string>();
        foreach (NavNode node in path)
        {
            newPath.lastPath.Add(node.name);
        }

        if (index != -1)
        {
            savedPaths[index] = newPath;
        }
        else
        {
            savedPaths.Add(newPath);
        }
    }

    public void RemovePath(RobberInfo.ACCOMPLICE_TYPE robberType)
    {
        // The index advances only when nothing is removed, because RemoveAt shifts the next entry
        // into the current slot.
        for (int index = 0; index < savedPaths.Count; )
        {
            PathInfo path = savedPaths[index];
            if (path.type == robberType)
            {
                savedPaths.RemoveAt(index);
            }
            else
            {
                index++;
            }
        }
    }

    public void CleanUp()
    {
        savedPaths.Clear();
    }

    public void OnLevelWasLoaded(int level)
    {
        restoreRobbers = true;
    }

    public int GetNumSavePaths()
    {
        return savedPaths.Count;
    }

    /// <summary>
    /// Setting restoreRobbers reruns the whole restore pass on the next Update, which can raise the
    /// next bail popup.
    /// </summary>
    public void DequeueBailPopup()
    {
        restoreRobbers = true;
    }
}
