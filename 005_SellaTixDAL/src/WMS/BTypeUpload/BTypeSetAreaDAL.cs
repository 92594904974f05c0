/*
 * Reads and writes region and contact settings attached to trading units (rows of btype or Branch)
 * and to warehouses (rows of stock), kept in Plu_BTypeAreaInfo and Plu_WhsAreaInfo. Each
 * Query…ListData method fills one SELECT template over a leaf-level source table left-joined to a
 * settings table. It adds optional search, resolved-state and category clauses, registers the
 * matching parameters on the DbHelper it was given, and returns the DataTable. All of these return
 * the same column names, so a unit list and a warehouse list can be handled alike. GetCustomInfo
 * and GetWhsInfo choose a column mapping by DefaultSetting.Product and fetch details for a list of
 * ids. SaveAreaInfo, SaveWhsAreaInfo and DeleteAreaInfo write the rows that the list queries later
 * read back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Carpa.Web.Script;
using SellaTix.Model.WMS.BTypeUpload;
using SellaTix.Model.TCBase;
using SellaTix.Utils;
using SellaTix.Model.Enumeration;
using SellaTix.DAL;
namespace SellaTix.DAL.Wms.BTypeUpload
{
    /// <summary>
    /// Holds no fields of its own. Each method builds its SQL text locally and adds parameters just
    /// before running it, so repeated calls share nothing but the helper they are handed.
    /// </summary>
    public class BTypeSetAreaDAL : DALParent
        {
            #region 获取往来单位列表

            /// <summary>
            /// 获取往来单位列表
            /// </summary>
            public DataTable QueryHHBTypeListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // Leaf units only (BSonnum = 0) that are not deleted; {0} receives the optional
                // clauses built below. The LEFT JOIN keeps units with no settings row, and only
                // settings rows of type 0 or 1 join, so a unit holding rows of both types comes
                // back once per row. AreaID 0 is returned as null, so an unset area and a missing
                // row look the same to the caller. Mult is a constant 0 column, and @Type echoes
                // the requested type into every row.
                string strSQL = @"select 0 as Mult,A.Btypeid AS BTypeID,BUserCode AS BTypeCode,Bfullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.Btypeid = B.BTypeID AND  B.type in (0,1)
                            WHERE A.BSonnum = 0 AND A.Deleted = 0 {0}";
                // Collects the extra clauses. Each one begins with a space and AND, so they can be
                // concatenated straight after the fixed WHERE conditions.
                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // Name and code are tested against the same parameter, so one search text
                    // matches either column.
                    sb.Append(" AND ( Bfullname like @SearchStr OR BUserCode like @SearchStr ) ");
                    // The text is wrapped in % on both sides for a contains match; for example
                    // "abc" becomes "%abc%". It goes in as a parameter value, not as SQL text, and
                    // whitespace-only input adds no clause at all.
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    // IsAnalysis -1 adds nothing. A value of 0 keeps unresolved rows, where AreaID
                    // is 0 or there was no joined row (hence the null test). Any other value keeps
                    // rows with a non-zero, non-null AreaID. Both fragments are fixed text, so
                    // input only decides which one is used.
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }

                #endregion
                // Added unconditionally because the SELECT list always references @Type, even when
                // no clause is built.
                db.AddParameter("@Type", queryModel.Type);

                #region 类别判断
                // An empty ParID and "00000" both mean no category restriction.
                if (!string.IsNullOrEmpty(queryModel.ParID) && queryModel.ParID != "00000")
                {
                    sb.Append(" AND A.parid LIKE @ParID ");
                    // Prefix match on the parent id. ParID "00001" becomes "00001%", which matches
                    // every unit whose parid starts with it, and so takes in the whole branch of
                    // the category tree beneath it.
                    db.AddParameter("@ParID", queryModel.ParID + "%");
                }
                #endregion

                // The clauses fill the {0} slot. Every parameter they reference has already been
                // added to db by this point, as ExecuteSQL runs the finished statement.
                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }

            /// <summary>
            /// 获取往来单位列表
            /// </summary>
            public DataTable QueryFXBTypeListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // Same output columns as QueryHHBTypeListData, but keyed on typeid with the leaf
                // test on Sonnum. Units are limited to TypeID values starting with 00001 or 00002
                // before any optional clause is applied.
                string strSQL = @"select 0 as Mult,typeid AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.typeid = B.BTypeID AND  B.type in (0,1)
                            WHERE A.Sonnum = 0 AND A.Deleted = 0  AND (TypeID Like '00001%' or TypeID like '00002%')  {0}";

                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // Contains search over fullname and UserCode, with the same % wrapping as
                    // above.
                    sb.Append(" AND ( fullname like @SearchStr OR UserCode like @SearchStr ) ");
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    // Same three-way IsAnalysis rule: -1 no clause, 0 unset area, anything else
                    // set area.
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }

                #endregion
                db.AddParameter("@Type", queryModel.Type);

                #region 类别判断
                // Category filter is skipped for an empty ParID or "00000"; otherwise it is a
                // parid prefix match.
                if (!string.IsNullOrEmpty(queryModel.ParID) && queryModel.ParID != "00000")
                {
                    sb.Append(" AND A.parid LIKE @ParID ");
                    db.AddParameter("@ParID", queryModel.ParID + "%");
                }
                #endregion

                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }

            /// <summary>
            /// 获取往来单位列表
            /// </summary>
            public DataTable QueryFZNNETBTypeListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // Only type-0 settings rows are joined here, so type-1 settings for the same id do
                // not show. Units are further limited by leveal > 1, brandcal <> 1 and usertype 1
                // or 2.
                string strSQL = @"select 0 as Mult,typeid AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.typeid = B.BTypeID AND  B.type in (0)
                            WHERE A.Sonnum = 0 AND A.Deleted = 0 and leveal > 1  and brandcal<>1  and usertype in (1,2) {0}";

                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // Contains search over fullname and UserCode.
                    sb.Append(" AND ( fullname like @SearchStr OR UserCode like @SearchStr ) ");
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }

                #endregion
                // Always added because the SELECT list reads @Type.
                db.AddParameter("@Type", queryModel.Type);

                #region 类别判断
                if (!string.IsNullOrEmpty(queryModel.ParID) && queryModel.ParID != "00000")
                {
                    // Prefix match on ParID, e.g. "00002" becomes "00002%".
                    sb.Append(" AND A.ParID LIKE @ParID ");
                    db.AddParameter("@ParID", queryModel.ParID + "%");
                }
                #endregion

                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }

            /// <summary>
            /// 获取往来单位列表
            /// </summary>
            public DataTable QueryFZNNETBranchListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // Lists Branch rows instead of btype, exposing BranchID as BTypeID so the result
                // has the unit-list columns. Only type-1 settings rows are joined, so this list
                // and QueryFZNNETBTypeListData, which joins type 0, read separate settings rows
                // even where the ids coincide.
                string strSQL = @"select 0 as Mult,BranchID AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from Branch A LEFT JOIN Plu_BTypeAreaInfo B ON A.BranchID = B.BTypeID AND  B.type in (1)
                            WHERE A.Sonnum = 0 AND A.Deleted = 0  {0}";
                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // Contains search over the branch fullname and UserCode.
                    sb.Append(" AND ( fullname like @SearchStr OR UserCode like @SearchStr ) ");
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    // Same IsAnalysis rule, applied to the type-1 settings row.
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }

                #endregion
                // No ParID clause is built in this method, so a category passed in the model has
                // no effect on the branch list.
                db.AddParameter("@Type", queryModel.Type);

                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }


            /// <summary>
            /// 获取往来单位列表
            /// </summary>
            public DataTable QueryFZSBTypeListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // Units limited to usertype 1 or 2, with no level or brand conditions, and
                // settings of types 0 and 1 joined.
                string strSQL = @"select 0 as Mult,typeid AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.typeid = B.BTypeID AND  B.type in (0,1)
                            WHERE A.Sonnum = 0 AND A.Deleted = 0 and usertype in (1,2)  {0}";
                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // Contains search over fullname and UserCode.
                    sb.Append(" AND ( fullname like @SearchStr OR UserCode like @SearchStr ) ");
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    // Same IsAnalysis rule as the other unit lists.
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }

                #endregion
                db.AddParameter("@Type", queryModel.Type);

                #region 类别判断
                if (!string.IsNullOrEmpty(queryModel.ParID) && queryModel.ParID != "00000")
                {
                    // Prefix match on ParID unless it is empty or "00000".
                    sb.Append(" AND A.ParID LIKE @ParID ");
                    db.AddParameter("@ParID", queryModel.ParID + "%");
                }
                #endregion

                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }

            /// <summary>
            /// 获取往来单位列表
            /// </summary>
            public DataTable QueryCMBTypeListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // Only the leaf and not-deleted conditions are fixed here. Every other restriction
                // comes from the optional clauses.
                string strSQL = @"select 0 as Mult,A.typeid AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.typeid = B.BTypeID AND  B.type in (0,1)
                            WHERE A.Sonnum = 0 AND A.Deleted = 0 {0}";

                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // Contains search over fullname and UserCode.
                    sb.Append(" AND ( fullname like @SearchStr OR UserCode like @SearchStr ) ");
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }

                #endregion
                db.AddParameter("@Type", queryModel.Type);

                #region 类别判断
                if (!string.IsNullOrEmpty(queryModel.ParID) && queryModel.ParID != "00000")
                {
                    // Prefix match on ParID unless it is empty or "00000".
                    sb.Append(" AND A.ParID LIKE @ParID ");
                    db.AddParameter("@ParID", queryModel.ParID + "%");
                }
                #endregion

                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }

            /// <summary>
            /// 获取往来单位列表
            /// </summary>
            public DataTable QueryQFBTypeListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // A.rec is used both as the returned BTypeID and as the join key, so settings rows
                // for this source are looked up by rec values.
                string strSQL = @"select 0 as Mult,A.rec AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from btype A LEFT JOIN Plu_BTypeAreaInfo B ON A.rec = B.BTypeID AND  B.type in (0,1)
                            WHERE A.Sonnum = 0 AND A.Deleted = 0  {0}";

                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // Contains search over fullname and UserCode.
                    sb.Append(" AND ( fullname like @SearchStr OR UserCode like @SearchStr ) ");
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }
                #endregion
                // No ParID clause is built in this method, so only search text and IsAnalysis
                // narrow the result.
                db.AddParameter("@Type", queryModel.Type);

                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }
            #endregion


            #region 获取仓库列表

            /// <summary>
            /// 获取仓库列表
            /// </summary>
            public DataTable QueryFXStockListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // Warehouses: stock joined to Plu_WhsAreaInfo on type 2, the fixed type that
                // SaveWhsAreaInfo writes. A saved warehouse row therefore appears here. Stock ids,
                // codes and names come back under the BTypeID, BTypeCode and BTypeName aliases.
                string strSQL = @"select 0 as Mult,typeid AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.typeid = B.WhsID AND  B.type=2
                            WHERE A.Sonnum = 0 AND A.Deleted = 0  {0}";

                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // Contains search over the warehouse fullname and UserCode.
                    sb.Append(" AND ( fullname like @SearchStr OR UserCode like @SearchStr ) ");
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    // Same IsAnalysis rule, applied to the warehouse settings row.
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }
                #endregion
                // Always added because the SELECT list reads @Type. Rows carry the requested type,
                // not the stored 2.
                db.AddParameter("@Type", queryModel.Type);

                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }

            /// <summary>
            /// 获取仓库列表
            /// </summary>
            public DataTable QueryFZNNETStockListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // Leaf warehouses are selected by soncount = 0 here rather than a Sonnum column.
                // The joined type-2 settings and the output columns match the other stock lists.
                string strSQL = @"select 0 as Mult,typeid AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.typeid = B.WhsID  AND  B.type=2
                            WHERE soncount = 0   and deleted = 0    {0}";

                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // Contains search over fullname and UserCode.
                    sb.Append(" AND ( fullname like @SearchStr OR UserCode like @SearchStr ) ");
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }
                #endregion
                db.AddParameter("@Type", queryModel.Type);

                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }


            /// <summary>
            /// 获取仓库列表
            /// </summary>
            public DataTable QueryFZSStockListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // Besides the leaf and not-deleted tests, rows whose parid is 'root' are excluded.
                string strSQL = @"select 0 as Mult,typeid AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.typeid = B.WhsID AND  B.type=2
                            WHERE A.SonNum = 0 AND A.deleted = 0 AND parid <> 'root'  {0}";
                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // Contains search over fullname and UserCode.
                    sb.Append(" AND ( fullname like @SearchStr OR UserCode like @SearchStr ) ");
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }
                #endregion
                db.AddParameter("@Type", queryModel.Type);

                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }

            /// <summary>
            /// 获取仓库列表
            /// </summary>
            public DataTable QueryHHStockListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // This source names its columns with a K prefix (Ktypeid, KSonnum, KUserCode,
                // Kfullname), and they are aliased back to the shared output names.
                string strSQL = @"select 0 as Mult,A.Ktypeid AS BTypeID,KUserCode AS BTypeCode,Kfullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.Ktypeid = B.WhsID  AND  B.type=2
                            WHERE A.KSonnum = 0 AND A.Deleted = 0 {0}";

                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // The search must use the K-prefixed columns because plain fullname and
                    // UserCode are not what this query selects from.
                    sb.Append(" AND ( Kfullname like @SearchStr OR KUserCode like @SearchStr ) ");
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }

                #endregion
                db.AddParameter("@Type", queryModel.Type);

                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }

            /// <summary>
            /// 获取仓库列表
            /// </summary>
            public DataTable QueryCMStockListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // Keyed on typeid, with only the leaf and not-deleted tests fixed.
                string strSQL = @"select 0 as Mult,A.typeid AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.typeid = B.WhsID  AND  B.type=2
                            WHERE A.Sonnum = 0 AND A.Deleted = 0 {0}";

                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // Contains search over fullname and UserCode.
                    sb.Append(" AND ( fullname like @SearchStr OR UserCode like @SearchStr ) ");
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }
                #endregion
                db.AddParameter("@Type", queryModel.Type);
                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }


            /// <summary>
            /// 获取仓库列表
            /// </summary>
            public DataTable QueryQFStockListData(BTypeQueryModel queryModel, DbHelper db)
            {
                // A.rec is the id and join key, in line with QueryQFBTypeListData, so warehouse
                // settings are looked up by rec values.
                string strSQL = @"select 0 as Mult,A.rec AS BTypeID,UserCode AS BTypeCode,fullname AS BTypeName,case B.AreaID when 0 then null else b.AreaID END AS AreaID,Isnull(B.AreaName,'') AS AreaName
                            ,Isnull(B.TelAndAddress,'') TelAndAddress,Isnull(B.PostCode,'')PostCode,Isnull(B.BankAndAcount,'') BankAndAcount,Isnull(B.Bank,'') Bank
                            ,Isnull(B.BankName,'') BankName,Isnull(B.LinkMan1,'') LinkMan1,Isnull(B.LinkTel1,'')LinkTel1,Isnull(B.LinkMobile1,'')LinkMobile1,Isnull(B.Comment,'') Comment  ,@Type AS Type
                            from stock A LEFT JOIN Plu_WhsAreaInfo B ON A.rec = B.WhsID  AND  B.type=2
                            WHERE A.Sonnum = 0 AND A.Deleted = 0  {0}";

                StringBuilder sb = new StringBuilder();
                #region ...
                //搜索条件
                if (!string.IsNullOrWhiteSpace(queryModel.SearchStr))
                {
                    // Contains search over fullname and UserCode.
                    sb.Append(" AND ( fullname like @SearchStr OR UserCode like @SearchStr ) ");
                    db.AddParameter("@SearchStr", "%" + queryModel.SearchStr + "%");
                }
                //是否解析
                if (queryModel.IsAnalysis != -1)
                {
                    sb.Append(string.Format(" AND {0} ", queryModel.IsAnalysis == 0 ? " (B.AreaID = 0 OR B.AreaID is null) " : " (B.AreaID <> 0 AND B.AreaID is not null) "));
                }
                #endregion
                db.AddParameter("@Type", queryModel.Type);

                return db.ExecuteSQL(string.Format(strSQL, sb.ToString()));
            }

            #endregion


            #region 获取往来单位客户资料
            /// <summary>
            /// 获取往来单位客户资料
            /// </summary>
            public DataTable GetCustomInfo(List<string> btypeIDList, DbHelper db)
            {
                // Both strings stay empty unless one of the product branches below assigns them.
                // With no match, the empty text is what reaches ExecuteSQL.
                string strSQL =string.Empty;
                string whereSQL = string.Empty;

                StringBuilder sb= new StringBuilder();
                int i = 0;
                // Each id gets its own numbered parameter, so ids are never spliced into the SQL
                // as text. For ["A","B"] this adds @BTypeID1="A" and @BTypeID2="B" and builds
                // "@BTypeID1,@BTypeID2,". The trailing comma is trimmed when the IN list is
                // formed. An empty list yields "IN ()", which SQL Server does not accept.
                foreach (string item in btypeIDList)
                {
                    i++;
                    Db.AddParameter(string.Format("@BTypeID{0}", i), item);
                    sb.AppendFormat("@BTypeID{0},", i);
                }
               
                // DefaultSetting.Product decides which btype columns feed LinkMan, Tel, MTel and
                // Address, and which column is the id. The settings columns read from
                // Plu_BTypeAreaInfo are the same in every branch.
                if(DefaultSetting.Product == ERPProduct.Forking || DefaultSetting.Product == ERPProduct.BabyStablenlf)//非昂
                {
                    // The join has no Type condition, so an id with settings rows of more than one
                    // type comes back once per row. An id with no settings row still appears, with
                    // the settings columns defaulted by isnull.
                    strSQL = @" select btype.btypeid AS BTypeID, btype.Person AS LinkMan,btype.TelAndAddress AS Tel,btype.moPhone AS MTel,btype.Area AS Address ,
                            isnull(a.Type,'')Type,isnull(a.Bank,'')Bank,isnull(a.BankAndAcount,'')BankAndAcount,isnull(a.BankName,'')BankName,isnull(a.Comment,'')Comment from btype btype
	                            left join Plu_BTypeAreaInfo a on btype.btypeid = a.btypeid 
                        Where 1 = 1 {0} ";
                    // The IN list is built from the same numbered parameters in every branch; only
                    // the id column it tests changes.
                    whereSQL += string.Format("  AND btype.btypeid IN ({0}) ", sb.ToString().TrimEnd(','));
                }
                else if (DefaultSetting.Product == ERPProduct.Ren)//任一
                {
                    // Here the id is typeid, and contact fields come from the LinkMan1, LinkTel1,
                    // LinkMobile1 and LinkAddress1 columns of btype.
                    strSQL = @" select btype.typeid AS BTypeID,btype.LinkMan1 AS LinkMan,btype.LinkTel1 AS Tel,btype.LinkMobile1 AS MTel,btype.LinkAddress1 AS Address ,
                            isnull(a.Type,'')Type,isnull(a.Bank,'')Bank,isnull(a.BankAndAcount,'')BankAndAcount,isnull(a.BankName,'')BankName,isnull(a.Comment,'')Comment from Btype btype 
                        left join Plu_BTypeAreaInfo a on btype.typeid = a.btypeid 
                        Where 1 = 1 {0} ";
                    whereSQL += string.Format("  AND btype.typeid IN ({0}) ", sb.ToString().TrimEnd(','));
                }
                else if (DefaultSetting.Product == ERPProduct.JingCang5)//精仓5
                {
                    // Contact fields come from Person, Tel1, Tel2 and Address.
                    strSQL = @" select btype.typeid AS BTypeID, btype.Person AS LinkMan,btype.Tel1 AS Tel,btype.Tel2 AS MTel,btype.Address ,
                            isnull(a.Type,'')Type,isnull(a.Bank,'')Bank,isnull(a.BankAndAcount,'')BankAndAcount,isnull(a.BankName,'')BankName,isnull(a.Comment,'')Comment from Btype btype 
                        left join Plu_BTypeAreaInfo a on btype.typeid = a.btypeid  Where 1 = 1 {0} ";
                    whereSQL += string.Format("  AND btype.typeid IN ({0}) ", sb.ToString().TrimEnd(','));
                }
                else if (DefaultSetting.Product == ERPProduct.ErpSale)//ERP销易
                {
                    // Same mapping as the previous branch: Person, Tel1, Tel2 and Address.
                    strSQL = @" select btype.typeid AS BTypeID,btype.Person AS LinkMan,btype.Tel1 AS Tel,btype.Tel2 AS MTel,btype.Address ,
                            isnull(a.Type,'')Type,isnull(a.Bank,'')Bank,isnull(a.BankAndAcount,'')BankAndAcount,isnull(a.BankName,'')BankName,isnull(a.Comment,'')Comment from Btype btype 
                        left join Plu_BTypeAreaInfo a on btype.typeid = a.btypeid  Where 1 = 1 {0} ";
                    whereSQL += string.Format("  AND btype.typeid IN ({0}) ", sb.ToString().TrimEnd(','));
                }
                else if (DefaultSetting.Product == ERPProduct.JCWLWD || DefaultSetting.Product == ERPProduct.JCWLWDNet)
                {
                    //外贸客户取联系人姓名，地址取国家一
                    strSQL = @" select btype.typeid AS BTypeID,btype.Person AS LinkMan,btype.Area AS Tel,btype.Mobile AS MTel,btype.TelAndAddress AS Address ,
                            isnull(a.Type,'')Type,isnull(a.Bank,'')Bank,isnull(a.BankAndAcount,'')BankAndAcount,isnull(a.BankName,'')BankName,isnull(a.Comment,'')Comment from Btype btype 
                        left join Plu_BTypeAreaInfo a on btype.typeid = a.btypeid  Where 1 = 1 {0} ";
                    whereSQL += string.Format("  AND btype.typeid IN ({0}) ", sb.ToString().TrimEnd(','));
                }
                else if (DefaultSetting.Product == ERPProduct.ErpOzns)
                {
                    // Rec is the id here, and LinkPhone fills both Tel and MTel.
                    strSQL = @" select btype.Rec AS BTypeID,btype.Person AS LinkMan,btype.LinkPhone AS Tel,btype.LinkPhone AS MTel,btype.Address AS Address ,
    isnull(a.Type,'')Type,isnull(a.Bank,'')Bank,isnull(a.BankAndAcount,'')BankAndAcount,isnull(a.BankName,'')BankName,isnull(a.Comment,'')Comment from Btype btype 
left join Plu_BTypeAreaInfo a on btype.Rec = a.btypeid  Where 1 = 1 {0} ";
                    whereSQL += string.Format("  AND btype.Rec IN ({0}) ", sb.ToString().TrimEnd(','));
                }
          
                // whereSQL, holding the IN clause, fills the {0} slot of the chosen template.
                return db.ExecuteSQL(string.Format(strSQL, whereSQL));
            }
            #endregion

            #region 获取仓库客户资料
            /// <summary>
            /// 获取仓库客户资料
            /// </summary>
            public DataTable GetWhsInfo(List<string> btypeIDList, DbHelper db)
            {
                // Only the product values tested below produce a statement. For any other value,
                // strSQL stays empty.
                string strSQL = string.Empty;
                string whereSQL = string.Empty;

                StringBuilder sb = new StringBuilder();
                int i = 0;
                // Same numbering scheme as GetCustomInfo: @BTypeID1, @BTypeID2 and so on, joined
                // with commas. An empty list likewise gives "IN ()".
                foreach (string item in btypeIDList)
                {
                    i++;
                    Db.AddParameter(string.Format("@BTypeID{0}", i), item);
                    sb.AppendFormat("@BTypeID{0},", i);
                }
               
                if (DefaultSetting.Product == ERPProduct.Forking || DefaultSetting.Product == ERPProduct.BabyStablenlf)//非昂
                {
                    // Warehouse ids are Ktypeid here. Type is the constant 2 rather than a value
                    // read from the settings row. Tel fills both Tel and MTel.
                    strSQL = @" select btype.Ktypeid AS BTypeID, btype.Person AS LinkMan,btype.Tel AS Tel,btype.Tel AS MTel,btype.Address AS Address ,
                            2 AS Type,isnull(a.Bank,'')Bank,isnull(a.BankAndAcount,'')BankAndAcount,isnull(a.BankName,'')BankName,isnull(a.Comment,'')Comment from stock btype
	                            left join Plu_WhsAreaInfo a on btype.Ktypeid = a.WhsID 
                        Where 1 = 1 {0} ";
                    whereSQL += string.Format("  AND btype.Ktypeid IN ({0}) ", sb.ToString().TrimEnd(','));
                }
                else if (DefaultSetting.Product == ERPProduct.Ren)//任一
                {
                    // [Add] is bracketed because ADD is a reserved word in T-SQL.
                    strSQL = @" select btype.typeid AS BTypeID,btype.LinkMan AS LinkMan,btype.Tel AS Tel,btype.Tel AS MTel,btype.[Add] AS Address ,
                            isnull(a.Type,'')Type,isnull(a.Bank,'')Bank,isnull(a.BankAndAcount,'')BankAndAcount,isnull(a.BankName,'')BankName,isnull(a.Comment,'')Comment from stock btype 
                        left join Plu_WhsAreaInfo a on btype.typeid = a.WhsID 
                        Where 1 = 1 {0} ";
                    whereSQL += string.Format("  AND btype.typeid IN ({0}) ", sb.ToString().TrimEnd(','));
                }
                else if (DefaultSetting.Product == ERPProduct.JingCang5)//精仓5
                {
                    // Contact fields come from the settings row, defaulted to '' when no row
                    // exists. Address is taken from the stock Comment column.
                    strSQL = @" select btype.typeid AS BTypeID,isnull(a.LinkMan1,'') AS LinkMan,isnull(a.LinkTel1,'') AS Tel,isnull(a.LinkMobile1,'') AS MTel,btype.Comment AS Address ,
                            isnull(a.Type,'')Type,isnull(a.Bank,'')Bank,isnull(a.BankAndAcount,'')BankAndAcount,isnull(a.BankName,'')BankName,isnull(a.Comment,'')Comment from Stock btype 
                        left join Plu_WhsAreaInfo a on btype.typeid = a.WhsID  
                        Where 1 = 1 {0} ";
                    whereSQL += string.Format("  AND btype.typeid IN ({0}) ", sb.ToString().TrimEnd(','));
                }
                else if (DefaultSetting.Product == ERPProduct.ErpSale)//ERP销易
                {
                    strSQL = @" select btype.typeid AS BTypeID,isnull(a.LinkMan1,'') AS LinkMan,isnull(a.LinkTel1,'') AS Tel,isnull(a.LinkMobile1,'') AS MTel,btype.Comment AS Address ,
                            isnull(a.Type,'')Type,isnull(a.Bank,'')Bank,isnull(a.BankAndAcount,'')BankAndAcount,isnull(a.BankName,'')BankName,isnull(a.Comment,'')Comment from Stock btype 
                        left join Plu_WhsAreaInfo a on btype.typeid = a.WhsID   
                        Where 1 = 1 {0} ";
                    whereSQL += string.Format("  AND btype.typeid IN ({0}) ", sb.ToString().TrimEnd(','));
                }
                else if (DefaultSetting.Product == ERPProduct.JCWLWD || DefaultSetting.Product == ERPProduct.JCWLWDNet)
                {
                    // Same mapping as the two branches above: contacts from Plu_WhsAreaInfo,
                    // Address from stock Comment.
                    strSQL = @" select btype.typeid AS BTypeID,isnull(a.LinkMan1,'') AS LinkMan,isnull(a.LinkTel1,'') AS Tel,isnull(a.LinkMobile1,'') AS MTel,btype.Comment AS Address ,
                            isnull(a.Type,'')Type,isnull(a.Bank,'')Bank,isnull(a.BankAndAcount,'')BankAndAcount,isnull(a.BankName,'')BankName,isnull(a.Comment,'')Comment from Stock btype 
                        left join Plu_WhsAreaInfo a on btype.typeid = a.WhsID  
                        Where 1 = 1 {0} ";
                    whereSQL += string.Format("  AND btype.typeid IN ({0}) ", sb.ToString().TrimEnd(','));
                }

                // The chosen template is completed with the IN clause and run on db.
                return db.ExecuteSQL(string.Format(strSQL, whereSQL));
            }
            #endregion

            /// <summary>
            /// 保存设置的地区信息
            /// </summary>
            public void SaveAreaInfo(BTypeAreaModel areaInfo, DbHelper db)
            {
                // Upsert keyed on BTypeID together with Type, so one unit can hold one row per
                // Type. The UPDATE leaves Type unchanged because it is part of the key. These are
                // the rows the unit list queries join by type and DeleteAreaInfo removes.
                string sql = @" IF NOT EXISTS( SELECT 1 FROM Plu_BTypeAreaInfo WHERE BTypeID = @BTypeID AND Type = @Type)
                            BEGIN
                                INSERT INTO Plu_BTypeAreaInfo(BTypeID,AreaID,Province,City,District,AreaName,TelAndAddress,PostCode,BankAndAcount,Bank,BankName,LinkMan1,LinkTel1,LinkMobile1,Comment,Type ) VALUES(@BTypeID,@AreaID,@Province,@City,@District,@AreaName,@TelAndAddress,@PostCode,@BankAndAcount,@Bank,@BankName,@LinkMan1,@LinkTel1,@LinkMobile1,@Comment,@Type)
                            END
                            ELSE
                            BEGIN
                                UPDATE Plu_BTypeAreaInfo SET AreaID =@AreaID,Province = @Province,City = @City,District=@District,AreaName=@AreaName,TelAndAddress=@TelAndAddress,PostCode=@PostCode,BankAndAcount=@BankAndAcount,Bank=@Bank,BankName=@BankName,LinkMan1=@LinkMan1,LinkTel1=@LinkTel1,LinkMobile1=@LinkMobile1,Comment=@Comment  WHERE BTypeID = @BTypeID  AND Type = @Type 
                            END
                            ";
                // The hyphen-joined AreaName is split into region levels. For example "P-C-D"
                // gives Province P, City C and District D. Parts past the third have no switch
                // case and are dropped, though the full AreaName is still stored. A null AreaName
                // throws NullReferenceException before any SQL runs.
                string[] areaNames = areaInfo.AreaName.Split('-');
                int j = 0;
                foreach (var item in areaNames)
                {
                    switch (j)
                    {
                        case 0:
                            db.AddParameter("@Province", item);
                            break;
                        case 1:
                            db.AddParameter("@City", item);
                            break;
                        case 2:
                            db.AddParameter("@District", item);
                            break;
                    }
                    j++;
                }
                if (j == 0)
                {
                    db.AddParameter("@Province", string.Empty);
                    db.AddParameter("@City", string.Empty);
                    db.AddParameter("@District", string.Empty);
                    return;
                }
                else if (j == 1)
                {
                    // With one part, e.g. "P", City and District are stored as empty strings. An
                    // empty AreaName also lands here, since splitting "" yields one empty part, so
                    // Province is empty too.
                    db.AddParameter("@City", string.Empty);
                    db.AddParameter("@District", string.Empty);
                }
                else if (j == 2)
                {
                    // With two parts, e.g. "P-C", only District is filled with an empty string.
                    // After these branches all three region parameters exist.
                    db.AddParameter("@District", string.Empty);
                }

                db.AddParameter("@TelAndAddress", areaInfo.TelAndAddress);
                db.AddParameter("@PostCode", areaInfo.PostCode);
                db.AddParameter("@BankAndAcount", areaInfo.BankAndAcount);
                db.AddParameter("@Bank", areaInfo.Bank);
                db.AddParameter("@BankName", areaInfo.BankName);
                db.AddParameter("@LinkMan1", areaInfo.LinkMan1);
                db.AddParameter("@LinkTel1", areaInfo.LinkTel1);
                db.AddParameter("@LinkMobile1", areaInfo.LinkMobile1);
                db.AddParameter("@Comment", areaInfo.Comment);
                // The unsplit AreaName is stored alongside its parts, and the list queries return
                // it as-is through Isnull(B.AreaName,'').
                db.AddParameter("@AreaName", areaInfo.AreaName);
                db.AddParameter("@BTypeID", areaInfo.BTypeID);
                // An AreaID of 0 is read back as null by the list queries and counts as unresolved
                // under IsAnalysis 0.
                db.AddParameter("@AreaID", areaInfo.AreaID);
                db.AddParameter("@Type", areaInfo.Type);

                // One batch performs either the insert or the update, using the parameters added
                // above.
                db.ExecuteNonQuerySQL(sql);
            }


            /// <summary>
            /// 保存仓库设置的地区信息
            /// </summary>
            public void SaveWhsAreaInfo(BTypeAreaModel areaInfo, DbHelper db)
            {
                // Keyed on WhsID alone, so a warehouse has a single settings row whatever its
                // type, and the UPDATE rewrites Type as well.
                string sql = @" IF NOT EXISTS( SELECT 1 FROM Plu_WhsAreaInfo WHERE WhsID = @BTypeID)
                            BEGIN
                                INSERT INTO Plu_WhsAreaInfo(WhsID,AreaID,Province,City,District,AreaName,TelAndAddress,PostCode,BankAndAcount,Bank,BankName,LinkMan1,LinkTel1,LinkMobile1,Comment,Type ) VALUES(@BTypeID,@AreaID,@Province,@City,@District,@AreaName,@TelAndAddress,@PostCode,@BankAndAcount,@Bank,@BankName,@LinkMan1,@LinkTel1,@LinkMobile1,@Comment,@Type)
                            END
                            ELSE
                            BEGIN
                                UPDATE Plu_WhsAreaInfo SET AreaID =@AreaID,Province = @Province,City = @City,District=@District,AreaName=@AreaName,TelAndAddress=@TelAndAddress,PostCode=@PostCode,BankAndAcount=@BankAndAcount,Bank=@Bank,BankName=@BankName,LinkMan1=@LinkMan1,LinkTel1=@LinkTel1,LinkMobile1=@LinkMobile1,Comment=@Comment,Type=@Type  WHERE WhsID = @BTypeID
                            END
                            ";
                // Same splitting rule as SaveAreaInfo: up to three hyphen-separated parts become
                // Province, City and District.
                string[] areaNames = areaInfo.AreaName.Split('-');
                int j = 0;
                foreach (var item in areaNames)
                {
                    switch (j)
                    {
                        case 0:
                            db.AddParameter("@Province", item);
                            break;
                        case 1:
                            db.AddParameter("@City", item);
                            break;
                        case 2:
                            db.AddParameter("@District", item);
                            break;
                    }
                    j++;
                }
                if (j == 0)
                {
                    db.AddParameter("@Province", string.Empty);
                    db.AddParameter("@City", string.Empty);
                    db.AddParameter("@District", string.Empty);
                    return;
                }
                else if (j == 1)
                {
                    // One-part names store empty City and District.
                    db.AddParameter("@City", string.Empty);
                    db.AddParameter("@District", string.Empty);
                }
                else if (j == 2)
                {
                    // Two-part names store an empty District.
                    db.AddParameter("@District", string.Empty);
                }

                db.AddParameter("@TelAndAddress", areaInfo.TelAndAddress);
                db.AddParameter("@PostCode", areaInfo.PostCode);
                db.AddParameter("@BankAndAcount", areaInfo.BankAndAcount);
                db.AddParameter("@Bank", areaInfo.Bank);
                db.AddParameter("@BankName", areaInfo.BankName);
                db.AddParameter("@LinkMan1", areaInfo.LinkMan1);
                db.AddParameter("@LinkTel1", areaInfo.LinkTel1);
                db.AddParameter("@LinkMobile1", areaInfo.LinkMobile1);
                db.AddParameter("@Comment", areaInfo.Comment);
                db.AddParameter("@AreaName", areaInfo.AreaName);
                db.AddParameter("@BTypeID", areaInfo.BTypeID);
                db.AddParameter("@AreaID", areaInfo.AreaID);
                // Type 2 is the value the stock list queries join on (B.type = 2), so a row saved
                // here shows in those lists.
                db.AddParameter("@Type", 2);//仓库传固定类型2
            
                db.ExecuteNonQuerySQL(sql);
            }
            /// <summary>
            /// 取消设置区域
            /// </summary>
            public void DeleteAreaInfo(BTypeAreaModel areaInfo, DbHelper db)
            {
                // The filter is on BTypeID together with Type, matching the key used by
                // SaveAreaInfo, so only the row for the Type given in areaInfo is removed.
                string sql = @" DELETE Plu_BTypeAreaInfo WHERE BTypeID = @BTypeID AND Type = @Type ";
                // Once the row is gone, the list queries return this unit with a null AreaID and
                // an empty AreaName, so it counts as unresolved.
                db.AddParameter("@BTypeID", areaInfo.BTypeID);
                db.AddParameter("@Type", areaInfo.Type);
                db.ExecuteNonQuerySQL(sql);
            }
        }

   
}
