/*
 * Provides view-model classes for key/value pairs, stock pools and tree nodes, plus extension
 * helpers that map them to and from the API entities. Most bindable property values are kept
 * through the ViewModelBase GetValue/SetValue pair, keyed by a property expression, while plain
 * auto-properties bypass it. The tree helpers build a company → folder → factor hierarchy:
 * ConvertToList(FolderFactorList) makes one root per company and hands each root to GenerateTree,
 * which recurses down the folder list by ParentID and attaches factors as leaves. Each generated
 * node keeps a ParentItem back-reference, and factor nodes keep their source ApiGeneData in Param.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Component.Alpha.Common;
using System.Collections.Generic;
using System.Linq;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    /// <summary>
    /// Pair with an integer key and a text description, both held in the base-class value store.
    /// </summary>
    public class KeyValueModel : ViewModelBase
    {
        public int Key
        {
            get
            {
                return GetValue(() => Key);
            }
            set

            {
                SetValue(() => Key, value);
            }

        }


        /// <summary>
        /// 描述
        /// </summary>
        public string Value
        {
            get
            {
                return GetValue(() => Value);
            }
            set
            {
                SetValue(() => Value, value);
            }

        }
    }

    /// <summary>
    /// Same shape as KeyValueModel but with a string key.
    /// </summary>
    public class KeyValueStrModel : ViewModelBase
    {
        public string Key
        {
            get
            {
                return GetValue(() => Key);
            }
            set

            {
                SetValue(() => Key, value);
            }

        }


        /// <summary>
        /// 描述
        /// </summary>
        public string Value
        {
            get
            {
                return GetValue(() => Value);
            }
            set
            {
                SetValue(() => Value, value);
            }

        }
    }

    /// <summary>
    /// Stock-pool row for the view: only Name, IsSelected and Description use the base-class store,
    /// while ID, StockId, StockCode and MarketCode are plain properties.
    /// </summary>
    public class AlphaStockPoolModel : ViewModelBase
    {
        public string ID { get; set; }
        public string StockId { get; set; }
        /// <summary>
        /// 树节点名称
        /// </summary>
        public string Name
        {
            get
            {
                return GetValue(() => Name);
            }
            set
            {
                SetValue(() => Name, value);
            }

        }

        /// <summary>
        /// 表示当前节点是否选定
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return GetValue(() => IsSelected);
            }
            set
            {
                SetValue(() => IsSelected, value);
            }

        }


        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get
            {
                return GetValue(() => Description);
            }
            set
            {
                SetValue(() => Description, value);
            }

        }

        public string StockCode { get; set; }
        public string MarketCode { get; set; }

    }

    public static class AlphaStockPoolHelper
    {
        /// <summary>
        /// Copies only the id, name and description. StockId, StockCode, MarketCode and the pool's
        /// Underlying securities are not carried over, and IsSelected keeps its default.
        /// </summary>
        internal static AlphaStockPoolModel GetModelItem(this ApiStockPool baseItem)
        {
            AlphaStockPoolModel newItem = new AlphaStockPoolModel();
            newItem.ID = baseItem.Id;
            newItem.Name = baseItem.Name;
            newItem.Description = baseItem.Desc;
            return newItem;
        }

        /// <summary>
        /// Reverse mapping. The new ApiStockPool keeps the empty Underlying list from its
        /// initializer, so the result carries no securities.
        /// </summary>
        internal static ApiStockPool GetApiModelItem(this AlphaStockPoolModel item)
        {
            ApiStockPool newItem = new ApiStockPool();
            newItem.Id = item.ID;
            newItem.Name = item.Name;
            newItem.Desc = item.Description;
            return newItem;
        }
    }

    /// <summary>
    /// 公共树节点类
    /// </summary>
    public class AlphaTreeItem : ViewModelBase
    {
        /// <summary>
        /// Source object behind the node: the ApiGeneData for factor leaves built by Convert, and
        /// null for folder nodes. The other helpers leave it unset.
        /// </summary>
        public object Param;

        public string ID { get; set; }

        public string ParentId { get; set; }

        public string CompanyId { get; set; }

        /// <summary>
        /// 公司名
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 数据归属
        /// </summary>
        public string DataBelong { get; set; }

        /// <summary>
        /// 树节点名称
        /// </summary>
        public string TreeItemName
        {
            get
            {
                return GetValue(() => TreeItemName);
            }
            set
            {
                SetValue(() => TreeItemName, value);
            }

        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 表示当前节点为文件夹
        /// </summary>
        public bool IsFolder
        {
            get
            {
                return GetValue(() => IsFolder);
            }
            set
            {
                SetValue(() => IsFolder, value);
            }

        }

        /// <summary>
        /// 父节点对象
        /// </summary>
        public AlphaTreeItem ParentItem { get; set; }

        /// <summary>
        /// 表示当前节点所有的子节点
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<AlphaTreeItem> Children
        {
            get
            {
                return GetValue(() => Children);
            }
            set
            {
                SetValue(() => Children, value);
            }
        }

        /// <summary>
        /// 表示当前节点是否展开
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return GetValue(() => IsExpanded);
            }
            set
            {
                SetValue(() => IsExpanded, value);
            }

        }

        /// <summary>
        /// 表示当前节点是否选定
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return GetValue(() => IsSelected);
            }
            set
            {
                SetValue(() => IsSelected, value);
            }

        }

        /// <summary>
        /// Every node starts with an empty Children collection, so GenerateTree can call Add
        /// without a null check. ParentId "-1" is the default for nodes that get no parent id.
        /// </summary>
        public AlphaTreeItem()
        {
            Children = new System.Collections.ObjectModel.ObservableCollection<AlphaTreeItem>();
            IsFolder = false;
            ParentId = "-1";
        }
    }

    public static class AlphaTreeItemHelper
    {
        /// <summary>
        /// 将api接收的数据类型转化为本地会用到的业务数据类型
        /// </summary>
        /// <param name="baseItem"></param>
        /// <returns></returns>
        internal static AlphaTreeItem GetModelItem(this ApiStrategyModel baseItem)
        {
            // ParentId is set to "-1" again, matching the constructor default. The strategy's
            // FactorSource list is not copied into the node.
            AlphaTreeItem newItem = new AlphaTreeItem();
            newItem.ID = baseItem.ModelId;
            newItem.ParentId = "-1";
            newItem.TreeItemName = baseItem.ModelName;
            newItem.Description = baseItem.ModelDesc;
            return newItem;
        }

        internal static ApiStrategyModel GetApiModelItem(this AlphaTreeItem item)
        {
            // The result's FactorSource is the empty list from the ApiStrategyModel constructor,
            // so the factors are not round-tripped.
            ApiStrategyModel newItem = new ApiStrategyModel();
            newItem.ModelId = item.ID;
            newItem.ModelName = item.TreeItemName;
            newItem.ModelDesc = item.Description;
            return newItem;
        }
        /// <summary>
        /// Maps the same three fields as GetModelItem for each element, in input order. treeItems
        /// must be non-null, because foreach over null throws.
        /// </summary>
        public static List<AlphaTreeItem> ConvertToList(this List<ApiStrategyModel> treeItems)
        {
            var returnData = new List<AlphaTreeItem>();
            AlphaTreeItem item;
            foreach (var tree in treeItems)
            {
                item = new AlphaTreeItem();
                item.TreeItemName = tree.ModelName;
                item.Description = tree.ModelDesc;
                item.ID = tree.ModelId;
                returnData.Add(item);
            }
            return returnData;
        }

        public static List<ApiStrategyModel> ConvertToList(this List<AlphaTreeItem> treeItems)
        {
            var returnData = new List<ApiStrategyModel>();
            ApiStrategyModel item;
            foreach (var tree in treeItems)
            {
                item = new ApiStrategyModel();
                item.ModelName = tree.TreeItemName;
                item.ModelDesc = tree.Description;
                item.ModelId = tree.ID;
                returnData.Add(item);
            }
            return returnData;
        }

        /// <summary>
        /// Recursively fills alphaTreeItem.Children from folder, depth-first. It first adds child
        /// folders whose ParentID equals folder.CategoryID in the same company, recursing into each
        /// one. It then adds the factors in that category as leaves, so subfolders always come
        /// before factors. When folder.DataBelong is null or empty, every DataBelong is accepted;
        /// otherwise subfolders must share it. Example: folders {1, parent ""} and {2, parent 1}
        /// plus factor F in category 2 give root → 1 → 2 → F.
        /// </summary>
        public static void GenerateTree(List<FactorFolder> source, FactorFolder folder, List<ApiGeneData> factorSource, AlphaTreeItem alphaTreeItem)
        {
            var data = source.FindAll(c => c.ParentID == folder.CategoryID && c.CompanyName == folder.CompanyName && (string.IsNullOrEmpty(folder.DataBelong) || c.DataBelong == folder.DataBelong));
            if (data != null)
            {
                data.ForEach(c =>
                {
                    var newTreeItem = Convert(c);
                    newTreeItem.ParentItem = alphaTreeItem;
                    alphaTreeItem.Children.Add(newTreeItem);
                    GenerateTree(source, c, factorSource, newTreeItem);
                });
            }
            // Factors are matched on category and company only; no DataBelong filter applies to
            // them.
            var facts = factorSource.FindAll(c => c.CategoryID == folder.CategoryID && c.CompanyName == folder.CompanyName);
            facts.ForEach(c =>
            {
                var newTreeItem = Convert(c);
                newTreeItem.ParentItem = alphaTreeItem;
                alphaTreeItem.Children.Add(newTreeItem);
            });
        }

        /// <summary>
        /// Factor leaf: ID is the factor id, ParentId is its category, and Param keeps the original
        /// ApiGeneData.
        /// </summary>
        private static AlphaTreeItem Convert(ApiGeneData data)
        {
            var item = new AlphaTreeItem();
            item.ID = data.FactorId;
            item.DataBelong = data.DataBelong;
            item.CompanyName = data.CompanyName;
            item.ParentId = data.CategoryID;
            item.TreeItemName = data.FactorChiName;
            item.Description = data.FactorMemo;
            item.Param = data;
            return item;
        }

        /// <summary>
        /// Folder node: IsFolder is true, the category name serves as both label and description,
        /// and Param is null.
        /// </summary>
        private static AlphaTreeItem Convert(FactorFolder data)
        {
            var item = new AlphaTreeItem();
            item.ID = data.CategoryID;
            item.DataBelong = data.DataBelong;
            item.CompanyName = data.CompanyName;
            item.ParentId = data.ParentID;
            item.TreeItemName = data.CategoryName;
            item.Description = data.CategoryName;
            item.Param = null;
            item.IsFolder = true;
            return item;
        }

        /// <summary>
        /// Returns null when tree or its Folder list is null. A null FactorList is replaced on the
        /// input object with an empty list, so GenerateTree can search it. Roots come only from
        /// companies present in the folder list, so factors of a company with no folder never
        /// appear.
        /// </summary>
        public static List<AlphaTreeItem> ConvertToList(FolderFactorList tree)
        {
            if (tree == null || tree.Folder == null) return null;
            if (tree.FactorList == null)
                tree.FactorList = new List<ApiGeneData>();
            List<AlphaTreeItem> data = new List<AlphaTreeItem>();
            var companydatas = tree.Folder.GroupBy(c => c.CompanyName);
            foreach (var companydata in companydatas)
            {
                // Company root: its label and CompanyName are the group key, and it stays a
                // non-folder node with a null ID and ParentId "-1".
                var newTreeItem = new AlphaTreeItem();
                newTreeItem.CompanyName = companydata.Key;
                newTreeItem.TreeItemName = companydata.Key;
                // The synthetic starting folder has CategoryID "" and no DataBelong. Top-level
                // folders are therefore those with ParentID "" for this company, and every
                // DataBelong is admitted at that level.
                GenerateTree(tree.Folder, new FactorFolder() { CategoryName = companydata.Key, CompanyName = companydata.Key, CategoryID = "" }, tree.FactorList, newTreeItem);
                data.Add(newTreeItem);

            }
            return data;
        }

    }
}
