using System.Collections.Generic;
using DownloadModule;

namespace Game.ColoringMyWorld.CSScripts.Common
{
    /// <summary>
    /// The record of the picture being coloured, uploaded with its thumbnail: the picture's id, the
    /// order in which its areas were coloured ("index:area" pairs) and the thumbnail bytes.
    /// </summary>
    public class ImageRecordManager : Singleton<ImageRecordManager>
    {
        private readonly List<string> mColorRecords = new List<string>();

        public string ImgId { get; set; }
        public byte[] ImgFile { get; set; }

        public string ColorInfo
        {
            get { return string.Join(",", mColorRecords); }
        }

        public void RecordColorInfo(int index, string areaName)
        {
            mColorRecords.Add(index + ":" + areaName);
        }

        /// <summary>
        /// The theme, category and parent category (0 for none) of ImgId in the served config,
        /// from the first theme category or sub-category listing it; all 0 when none does.
        /// </summary>
        public void FindCategoryId(out int themeId, out int categoryId, out int parentId)
        {
            themeId = categoryId = parentId = 0;
            int id;
            var config = DownloadManager.Instance.ResConfigData;
            if (config == null || !int.TryParse(ImgId, out id))
                return;
            foreach (var category in config.category)
            {
                if (category.themeId == 0)
                    continue;
                if (category.imgIds.Contains(id))
                {
                    themeId = category.themeId;
                    categoryId = category.categoryId;
                    return;
                }
                foreach (var child in category.children)
                {
                    if (child.imgIds.Contains(id))
                    {
                        themeId = category.themeId;
                        categoryId = child.categoryId;
                        parentId = category.categoryId;
                        return;
                    }
                }
            }
        }
    }
}
