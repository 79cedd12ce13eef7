/*
 * Keeps a most-recently-used list of existing folder paths that is stored as XML in application
 * settings. Add moves a path to the end and drops the oldest entries past a size limit.
 * RemoveNonExistsFolder prunes entries whose folder no longer exists.
 */
using System.Collections.ObjectModel;
using System.IO;

namespace KDPackageBuilder_MainApp
{
    [System.Serializable]
    [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Xml)]
    public class FoldersList : ObservableCollection<string>
    {
        private uint _maxSize;

        public FoldersList()
        {
            // The limit comes from the PackageFoldersList_MaxSize setting, and a zero setting
            // falls back to 15.
            _maxSize = null != Properties.Settings.Default
                    && 0 != Properties.Settings.Default.PackageFoldersList_MaxSize ? Properties.Settings.Default.PackageFoldersList_MaxSize : 15;
        }

        public bool Add( string folderPathname)
        {
            bool result = false;

            if (null != folderPathname
             && 0 != folderPathname.Length 
             && Directory.Exists(folderPathname))
            {
                // Removing first moves a repeated path to the end instead of duplicating it, so
                // index 0 holds the oldest entry and trimming drops from the front.
                Remove(folderPathname);
                base.Add(folderPathname);

                while(Count > _maxSize)
                    RemoveAt(0);

                result = true;
            }
            else
                result = false;

            return result;
        }

        public void RemoveNonExistsFolder()
        {
            // Walks backwards so that removing an item does not shift the items still to be
            // checked.
            for(int i = Count - 1; i >= 0; --i)
            {
                if(!Directory.Exists(this[i]))
                    Remove(this[i]);
            }
        }
    }
}
