/*
 * Attaches display text, caption, assist text, extend text and a rank to enums, enum members or
 * properties, and reads them back by reflection. GetAllFields scans a type once and stores the
 * attribute instances it finds in a static cache keyed by the type's full name. Every by-value
 * lookup walks that cached array and matches each member name against the value's ToString(). The
 * first scan of a type decides whether its fields or its properties are cached, so later calls
 * with a different isClass flag get the same array. Sorting by display text or rank works on a
 * copy and leaves the cached order untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SellaTix.Model.Enumeration;

namespace SellaTix.Model.Model
{
    /// <summary>
    /// EnumDescription
    ///     遍历枚举数据类型的成员值、显示文本，以及排序
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Field)]
    public class EnumDescription : System.Attribute
    {
        /// <summary>
        /// Serialises cache building in GetAllFields so only one thread scans a given type; the
        /// synchronized Hashtable alone would not stop two threads from both adding the same key.
        /// </summary>
        private static readonly object lockObj = new object();

        /// <summary>
        /// Maps a type's FullName to the EnumDescription[] built for it. Entries are never removed,
        /// and two types sharing a FullName would share one entry.
        /// </summary>
        private static Hashtable cachedEnum = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// 枚举的显示文本
        /// </summary>
        private string enumCaption;

        /// <summary>
        /// 枚举的显示文本
        /// </summary>
        private string enumDisplayText;

        /// <summary>
        /// 枚举注释
        /// </summary>
        private string enumAssistText;

        /// <summary>
        /// enumExtendText
        /// </summary>
        private string enumExtendText;

        /// <summary>
        /// 排序码
        /// </summary>
        private int enumRank;

        /// <summary>
        /// 当前属性对应的 FieldInfo 对象，用来获取枚举成员值
        /// </summary>
        FieldInfo fieldInfo;

        /// <summary>
        /// 枚举的显示文本
        /// </summary>
        public string EnumDisplayText
        {
            get
            {
                return enumDisplayText;
            }
        }
        /// <summary>
        /// 枚举的显示文本
        /// </summary>
        public string EnumCaption
        {
            get
            {
                return enumCaption;
            }
        }
        /// <summary>
        /// 枚举注释
        /// </summary>
        public string EnumAssistText
        {
            get
            {
                return enumAssistText;
            }
        }
        /// <summary>
        /// enumExtendText
        /// </summary>
        public string EnumExtendText
        {
            get
            {
                return enumExtendText;
            }
        }
        /// <summary>
        /// 排序码
        /// </summary>
        public int EnumRank
        {
            get
            {
                return enumRank;
            }
        }

        /// <summary>
        /// 获取枚举实例的值
        /// </summary>
        public int EnumValue
        {
            get
            {
                // Unboxes the member's value straight to int, so this works only for entries built
                // from enum fields whose underlying type is int.
                return (int)fieldInfo.GetValue(null);
            }
        }

        /// <summary>
        /// 获取枚举实例的字段名称
        /// </summary>
        public string FieldName
        {
            get
            {
                // Needs the FieldInfo that GetAllFields set when it cached this instance;
                // attributes read directly with GetCustomAttributes, as in GetField(MemberInfo),
                // do not have it.
                return fieldInfo.Name;
            }
        }

        /// <summary> 
        /// 构造方法 
        /// </summary> 
        public EnumDescription()
        { }

        /// <summary> 
        /// 构造方法 
        /// </summary> 
        /// <param name="enumDisplayText"></param>
        public EnumDescription(string enumDisplayText)
            : this(enumDisplayText, string.Empty)
        { }

        /// <summary> 
        /// 构造方法 
        /// </summary> 
        /// <param name="enumRank"></param>
        public EnumDescription(int enumRank)
            : this(string.Empty, string.Empty, enumRank)
        { }

        /// <summary> 
        /// 构造方法 
        /// </summary> 
        /// <param name="enumDisplayText"></param>
        /// <param name="enumCaption"></param>
        public EnumDescription(string enumDisplayText, string enumCaption)
            : this(enumDisplayText, enumCaption, 5)
        { }

        /// <summary> 
        /// 构造方法 
        /// </summary> 
        /// <param name="enumDisplayText"></param>
        /// <param name="enumCaption"></param>
        /// <param name="enumRank"></param>
        public EnumDescription(string enumDisplayText, string enumCaption, int enumRank)
            : this(enumDisplayText, enumCaption, string.Empty, string.Empty, enumRank)
        { }

        /// <summary> 
        /// 构造方法 
        /// </summary> 
        /// <param name="enumDisplayText"></param>
        /// <param name="enumCaption"></param>
        /// <param name="enumAssistText"></param>
        public EnumDescription(string enumDisplayText, string enumCaption, string enumAssistText)
            : this(enumDisplayText, enumCaption, enumAssistText, string.Empty, 5)
        { }

        /// <summary> 
        /// 构造方法 
        /// </summary> 
        /// <param name="enumDisplayText"></param>
        /// <param name="enumCaption"></param>
        /// <param name="enumAssistText"></param>
        /// <param name="enumExtendText"></param>
        /// <param name="enumRank"></param>
        public EnumDescription(string enumDisplayText, string enumCaption, string enumAssistText, string enumExtendText, int enumRank = 5)
        {
            // Every other constructor funnels here. Ranks default to 5 unless given and texts to
            // string.Empty, while the parameterless constructor leaves all texts null.
            this.enumDisplayText = enumDisplayText;
            this.enumCaption = enumCaption;
            this.enumAssistText = enumAssistText;
            this.enumExtendText = enumExtendText;
            this.enumRank = enumRank;
        }

        /// <summary>
        /// 获取枚举类型的枚举显示文本
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        /// <returns></returns>
        public static string GetFieldDisplay(Type enumType)
        {
            // Reads the attribute placed on the enum type itself, not on its members; with none
            // present the result is string.Empty.
            EnumDescription[] objAttrList = (EnumDescription[])enumType.GetCustomAttributes(typeof(EnumDescription), false);

            if (objAttrList.Length != 1)
            {
                return string.Empty;
            }

            return objAttrList[0].EnumDisplayText;
        }

        /// <summary>
        /// 获取枚举字段的显示文本
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string GetFieldDisplay(MemberInfo field)
        {
            // Reads the attribute straight off a reflected member without going through the cache.
            EnumDescription[] objAttrList = (EnumDescription[])field.GetCustomAttributes(typeof(EnumDescription), false);

            if (objAttrList.Length != 1)
            {
                return string.Empty;
            }
            return objAttrList[0].EnumDisplayText;
        }

        public static string GetFieldDisplay(object enumValue)
        {
            // Finds the member by name: the cached entry whose field name equals
            // enumValue.ToString() supplies the text. A combined flags value or an undefined
            // number prints as something that matches no field, so the result is string.Empty. A
            // null enumValue throws at GetType().
            EnumDescription[] fieldList = GetAllFields(enumValue.GetType(), SortType.Default);

            foreach (EnumDescription item in fieldList)
            {
                if (item.fieldInfo.Name == enumValue.ToString())
                {
                    return item.EnumDisplayText;
                }
            }
            return string.Empty;
        }

        public static string GetFieldCaption(System.Reflection.MemberInfo field)
        {
            EnumDescription[] objAttrList = (EnumDescription[])field.GetCustomAttributes(typeof(EnumDescription), false);

            if (objAttrList.Length != 1)
            {
                return string.Empty;
            }
            return objAttrList[0].EnumCaption;
        }

        public static int GetFieldRank(object enumValue)
        {
            // Uses the same name match as GetFieldDisplay(object); a miss returns 0 rather than
            // the default rank 5.
            EnumDescription[] fieldList = GetAllFields(enumValue.GetType(), SortType.Default);

            foreach (EnumDescription item in fieldList)
            {
                if (item.fieldInfo.Name == enumValue.ToString())
                {
                    return item.EnumRank;
                }
            }
            return 0;
        }

        public static string GetFieldCaption(object enumValue)
        {
            EnumDescription[] fieldList = GetAllFields(enumValue.GetType(), SortType.Default);

            foreach (EnumDescription item in fieldList)
            {
                if (item.fieldInfo.Name == enumValue.ToString())
                {
                    return item.EnumCaption;
                }
            }
            return string.Empty;
        }

        public static string GetFieldAssist(object enumValue)
        {
            EnumDescription[] fieldList = GetAllFields(enumValue.GetType(), SortType.Default);

            foreach (EnumDescription item in fieldList)
            {
                if (item.fieldInfo.Name == enumValue.ToString())
                {
                    return item.EnumAssistText;
                }
            }
            return string.Empty;
        }

        public static string GetFieldExtend(object enumValue)
        {
            EnumDescription[] fieldList = GetAllFields(enumValue.GetType(), SortType.Default);

            foreach (EnumDescription item in fieldList)
            {
                if (item.fieldInfo.Name == enumValue.ToString())
                {
                    return item.EnumExtendText;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 方法 GetField
        /// 通过显示文本获取枚举对象。
        /// </summary>
        /// <param name="enumDisplayText">枚举名称</param>
        /// <param name="enumType">枚举分类</param>
        /// <returns>NULL为没找到</returns>
        public static EnumDescription GetField(string enumDisplayText, Type enumType)
        {
            EnumDescription[] fieldList = GetAllFields(enumType);

            foreach (EnumDescription item in fieldList)
            {
                // Both sides are trimmed before an exact, case-sensitive comparison, so " Open "
                // finds a member whose text is "Open". When two members share a text, the first in
                // cache order wins.
                if (item.EnumDisplayText.Trim() == enumDisplayText.Trim())
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 验证是否存在Key
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsExist(Type enumType, string key)
        {
            return false;
        }

        /// <summary>
        /// 通过值对象名称。
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static EnumDescription GetField(object enumValue)
        {
            // Returns the cached instance itself, so the caller shares it with every later lookup
            // of the same member.
            EnumDescription[] fieldList = GetAllFields(enumValue.GetType(), SortType.Default);

            foreach (EnumDescription item in fieldList)
            {
                if (item.fieldInfo.Name == enumValue.ToString())
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 通过值对象名及返回
        /// </summary>
        /// <param name="enumValue">值</param>
        /// <param name="enumType">枚举分类</param>
        /// <returns>EnumDescription类型</returns>
        public static EnumDescription GetField(object enumValue, Type enumType)
        {
            // Searches the given type rather than enumValue's own type, so enumValue may be a
            // string holding the member name, since only its ToString() is compared.
            EnumDescription[] fieldList = GetAllFields(enumType);

            foreach (EnumDescription item in fieldList)
            {
                if (item.fieldInfo.Name == enumValue.ToString())
                {
                    return item;
                }
            }
            return null;
        }

        public static EnumDescription GetField(MemberInfo field)
        {
            // Unlike the by-value GetField overloads, this returns an attribute instance not taken
            // from the cache, so its FieldInfo is unset and EnumValue and FieldName cannot be used
            // on it.
            EnumDescription[] objAttrList = (EnumDescription[])field.GetCustomAttributes(typeof(EnumDescription), false);

            if (objAttrList.Length != 1)
            {
                return null;
            }
            return objAttrList[0];
        }

        /// <summary>
        /// 通过显示文本获取枚举对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="desc">枚举名称</param>
        /// <returns></returns>
        public static T GetEnumByDescription<T>(string desc)
        {
            Type enumType = typeof(T);

            //判断类型是否为枚举类型
            if (!enumType.IsEnum)
            {
                // A non-enum T yields default(T) instead of an error.
                return default(T);
            }

            //遍历枚举的所有类型
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                // T is unconstrained, so value binds to GetFieldDisplay(object). The match is
                // exact with no trimming, unlike GetField(string, Type). A miss returns
                // default(T), which equals the member with value 0 if one exists.
                if (GetFieldDisplay(value).Equals(desc))
                {
                    return value;
                }
            }
            return default(T);
        }

        /// <summary>
        /// 通过显示文本获取枚举对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name">枚举字段名称</param>
        /// <returns></returns>
        public static T GetEnumByName<T>(string name)
        {
            Type enumType = typeof(T);

            if (!enumType.IsEnum)
            {
                return default(T);
            }

            foreach (T value in Enum.GetValues(typeof(T)))
            {
                // Members without an EnumDescription give null here and are skipped, so they
                // cannot be found by name.
                EnumDescription field = GetField(value);
                if (field != null && field.FieldName.Equals(name))
                {
                    return value;
                }
            }
            return default(T);
        }

        /// <summary>
        /// 获取某Type的所有字段
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static EnumDescription[] GetAllFields(Type enumType)
        {
            return GetAllFields(enumType, SortType.Default);
        }

        /// <summary>
        /// A call with only a Type binds to GetAllFields(Type), not to this overload, because that
        /// one needs no default argument.
        /// </summary>
        public static EnumDescription[] GetAllFields(Type enumType, bool isClass = false)
        {
            return GetAllFields(enumType, SortType.Default, isClass);
        }

        /// <summary>
        /// 获取某Type的所有字段
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="sortType"></param>
        /// <returns></returns>
        public static EnumDescription[] GetAllFields(Type enumType, SortType sortType, bool isClass = false)
        {
            EnumDescription[] cachedValues = null;

            // The lock-free Contains skips locking once the type is cached. The repeat check
            // inside the lock stops a second thread from scanning again and hitting
            // Hashtable.Add's duplicate-key exception.
            if (!cachedEnum.Contains(enumType.FullName))
            {
                lock (lockObj)
                {
                    if (!cachedEnum.Contains(enumType.FullName))
                    {
                        if (isClass)
                        {
                            // Class mode reads attributes from public properties. Their entries
                            // get a null FieldInfo, so EnumValue, FieldName and the by-value
                            // lookups, which read fieldInfo.Name, cannot be used with a type
                            // cached this way.
                            PropertyInfo[] propertys = enumType.GetProperties();

                            ArrayList cached = new ArrayList();

                            foreach (PropertyInfo item in propertys)
                            {
                                Object[] objAttrList = item.GetCustomAttributes(typeof(EnumDescription), false);

                                // A property counts only when it carries exactly one
                                // EnumDescription; all others are left out of the cache.
                                if (objAttrList.Length == 1)
                                {
                                    ((EnumDescription)objAttrList[0]).fieldInfo = null;
                                    cached.Add(objAttrList[0]);
                                }
                            }

                            cachedEnum.Add(enumType.FullName, (EnumDescription[])cached.ToArray(typeof(EnumDescription)));
                        }
                        else
                        {
                            // GetFields() returns the public fields, which for an enum include its
                            // members. Any without the attribute are dropped below, so undecorated
                            // members are invisible to every lookup here.
                            FieldInfo[] fieldInfos = enumType.GetFields();


                            {
                                ArrayList cached = new ArrayList();

                                //获取所有的枚举值对象
                                foreach (FieldInfo item in fieldInfos)
                                {
                                    //获取与字段关联的自定义属性的数组
                                    object[] objAttrList = item.GetCustomAttributes(typeof(EnumDescription), false);

                                    //一个字段对应的成员属性，必须且只能是一个。
                                    if (objAttrList.Length == 1)
                                    {
                                        //fieldInfo
                                        ((EnumDescription)objAttrList[0]).fieldInfo = item;
                                        // The attribute instance keeps its own FieldInfo, which
                                        // the name-based lookups and EnumValue rely on later.
                                        cached.Add(objAttrList[0]);  //把对象添加到已遍历的结果中
                                    }
                                }

                                cachedEnum.Add(enumType.FullName, (EnumDescription[])cached.ToArray(typeof(EnumDescription)));
                            }
                        }
                    }
                }
            }

            // Reads back from the cache rather than from the local list, so the same path serves
            // both freshly built and already cached types.
            cachedValues = (EnumDescription[])cachedEnum[enumType.FullName];

            if (cachedValues.Length == 0)
            {
                return new EnumDescription[0];
            }

            if (sortType != SortType.Default)
            {
                // Sorting swaps elements in place, so a non-default sort works on a shallow copy.
                // The Default path returns the cached array itself, which callers must not reorder
                // or write into.
                cachedValues = (EnumDescription[])cachedValues.Clone();
            }

            //对枚举描述实例集合进行：升序排序
            for (int i = 0; i < cachedValues.Length; i++)
            {
                // Default keeps the cache order, the order in which the scan met the members.
                if (sortType == SortType.Default)
                {
                    break;
                }

                // For each position i, every later j holding a smaller key is swapped into i,
                // which leaves the minimum there. For example, ranks 5,1,3 become 1,5,3 at i=0 and
                // 1,3,5 at i=1. The sort is O(n²) and not stable: ranks 2a,2b,1 end as 1,2b,2a.
                for (int j = i; j < cachedValues.Length; j++)
                {
                    bool isChange = false;
                    switch (sortType)
                    {
                        case SortType.DisplayText:
                            // string.Compare with no options uses the current culture, so
                            // display-text order can differ between thread cultures.
                            if (string.Compare(cachedValues[i].EnumDisplayText, cachedValues[j].EnumDisplayText) > 0)
                            {
                                isChange = true;
                            }
                            break;
                        case SortType.Rank:
                            if (cachedValues[i].EnumRank > cachedValues[j].EnumRank)
                            {
                                isChange = true;
                            }
                            break;
                        case SortType.Default:

                            break;
                    }
                    if (isChange)
                    {
                        EnumDescription temp = cachedValues[i];
                        cachedValues[i] = cachedValues[j];
                        cachedValues[j] = temp;
                    }
                }
            }
            return cachedValues;
        }

        /// <summary>
        /// 获取下拉选择列表
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="isShowAll"></param>
        /// <returns></returns>
        public static string GetDropdownList(Type enumType, bool isShowAll = false)
        {
            EnumDescription[] fields = GetAllFields(enumType);

            List<string> list = new List<string>();

            if (isShowAll)
            {
                // With isShowAll the list starts with an extra entry of value 0 and text 全部, ahead
                // of the real members.
                list.Add(string.Format("{0}={1}", 0, "全部"));
            }

            if (fields != null)
            {
                foreach (EnumDescription field in fields)
                {
                    // Each member becomes value=text and the entries are comma-joined in cache
                    // order. For example, an enum A=1 "甲", B=2 "乙" with isShowAll gives
                    // "0=全部,1=甲,2=乙".
                    list.Add(string.Format("{0}={1}", field.EnumValue, field.EnumDisplayText));
                }
            }

            return string.Join(",", list);
        }
    }

    /// <summary>
    /// The lookups of EnumDescription, called on an enum value.
    /// </summary>
    public static class EnumDescriptionExtensions
    {
        /// <summary>
        /// The (object) casts send each call to the by-value overloads, so these methods share that
        /// name matching and the same results on a miss.
        /// </summary>
        public static string GetFieldDisplay(this Enum enumValue) { return EnumDescription.GetFieldDisplay((object)enumValue); }

        public static string GetFieldCaption(this Enum enumValue) { return EnumDescription.GetFieldCaption((object)enumValue); }

        public static string GetFieldAssist(this Enum enumValue) { return EnumDescription.GetFieldAssist((object)enumValue); }

        public static string GetFieldExtend(this Enum enumValue) { return EnumDescription.GetFieldExtend((object)enumValue); }

        public static int GetFieldRank(this Enum enumValue) { return EnumDescription.GetFieldRank((object)enumValue); }

        public static EnumDescription GetField(this Enum enumValue) { return EnumDescription.GetField((object)enumValue); }
    }
}
