/*
 * Looks up parcel tracking through the ShowApi service and reshapes the reply for callers. One
 * shared instance holds a map from the caller's carrier codes to the service's carrier names.
 * Tracking checks the number and resolves the carrier through that map, and it refuses unknown or
 * blank carriers before any request is sent. GetExpressTrace posts the carrier and number and
 * copies the reply's code, error text and body into a ResultData. ConvertResultData then turns a
 * good body into a list of date, weekday, time and location entries, or marks the result failed
 * with the body's message.
 */
using SellaTix.Model.Express.Third.ShowApi.Entity;
using SellaTix.Model.Express.Third.ShowApi.Response;
using SellaTix.Model.Model;
using SellaTix.Utils;
using com.show.api;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SellaTix.BLL.Express.Third.ShowApi {
    public class ShowApiExpressBLL {

        /// <summary>
        /// Keys are the caller's carrier codes and values are the names sent to the service. An
        /// empty value, as for EYB or ZJB, is rejected in Tracking just like an unknown key. Some
        /// values are shared: DBKD and DBL both map to "debang".
        /// </summary>
        private Dictionary<string, string> expressCompanyMap = null;


        private static readonly object lockObject = new object();
        private static ShowApiExpressBLL instance = null;

        private ShowApiExpressBLL() {
            this.expressCompanyMap = new Dictionary<string, string>() {
                { "CRE","zhongtie"                  } ,//中铁快运
                { "ZTKY","ZTKY"                     } ,//中铁物流
                { "STO","shentong"                   } ,//申通快递
                { "SF","shunfeng"                   } ,//顺丰速运
                { "EMS","ems"                 } ,//EMS快递
                { "EYB",""                   } ,//邮亿邦快递
                { "POSTB","gnxb"                    } ,//国内小包
                { "YTO","yuantong"                   } ,//圆通速递
                { "YUNDA",  "yunda"                 } ,//韵达速递
                { "ZJS", "zhaijisong"                } ,//宅急送快递
                { "ZTO","zhongtong"                 } ,//中通速递
                { "ZJB",""                   } ,//增即宝
                { "UC" ,"yousu"                     } ,//优速快递
                { "HTKY" ,"huitong"                  } ,//百世快运
                { "TTKDEX" ,"tiantian"                 } ,//天天快递
                { "QF" ,"quanfeng"                   } ,//全峰快递
                { "DBKD" ,"debang"                   } ,//德邦快递
                { "DBL", "debang"                     } ,//德邦物流
                { "SURE" , "sure"                   } ,//速尔物流
                { "LB" , "longbang"                   } ,//龙邦速递
                { "FAST" , "kuaijie"                   } ,//快捷速递
                { "JDEX", "jingdong"                } ,//京东快递
                { "GTO" , "guotong"                   } ,//国通快递
                { "ANE" , "anneng"                   } ,//安能物流
                { "ANWL" , "anneng"                   } ,//安迅物流
                { "ZTOKY" , "ztoKy"                } ,//中通快运
                { "KYSD" ,"kuayue"                  } ,//跨越速递
                { "QY" ,"quanyi"                    } ,//全一快递
            };
        }
        /// <summary>
        /// Created on first access and then reused, so the carrier map is built once and shared by
        /// every caller.
        /// </summary>
        public static ShowApiExpressBLL Instance {
            get {
                if(instance == null) {
                    lock(lockObject) {
                        instance = new ShowApiExpressBLL();
                    }
                }
                return instance;
            }
        }


        #region 接口实现
        /// <summary>
        /// 轨迹查询
        /// </summary>
        /// <param name="expressNumber"></param>
        /// <param name="companyCode"></param>
        /// <returns></returns>
        public ResultData Tracking(string expressNumber, string companyCode = null) {
            if(string.IsNullOrWhiteSpace(expressNumber)) {
                return new ResultData() { IsSuccess = false, CustomData = "物流单号不能为空！" };
            }
            ResultData result = new ResultData();
            try {
                // If companyCode is blank, company stays "auto" and is rejected below, so a
                // carrier code is required in practice. When TryGetValue misses, it sets company
                // to null, which the check below also rejects. For example, "SF" gives "shunfeng",
                // "EYB" gives "" and "XYZ" gives null.
                string company = "auto";//自动识别物流公司
                if(!string.IsNullOrWhiteSpace(companyCode)) {
                    this.expressCompanyMap.TryGetValue(companyCode, out company);
                }

                if(company == "auto" || string.IsNullOrWhiteSpace(company)) {
                    result.IsSuccess = false;
                    result.CustomData = "暂不支持查看该物流公司的物流信息";
                    return result;
                } 

                ShowApiLogisticTrackEntity param = new ShowApiLogisticTrackEntity() {
                    Number = expressNumber,
                    Company = company
                };
                result = this.GetExpressTrace(param);
            } catch(Exception ex) {
                LogUtils.Error("获取快递物流跟踪信息失败！错误信息：" + ex.Message + " \r\n详细信息：" + ex.ToString());
                result.IsSuccess = false;
                result.CustomData = ex.Message;
            }

            // Failures pass through here unchanged, because ConvertResultData acts only on a
            // successful result that has Data.
            return this.ConvertResultData(result);
        }

        /// <summary>
        /// 获取快递物流跟踪信息
        /// </summary>
        ResultData GetExpressTrace(ShowApiLogisticTrackEntity param) {
            ResultData result = new ResultData();

            // param supplies the endpoint URL and app credentials; "com" carries the mapped
            // carrier name and "nu" carries the tracking number.
            ShowApiRequest showApiRequest = new ShowApiRequest(param.GetApiUrl(), param.AppID, param.AppSecret)
               .addTextPara("com", param.Company)
               .addTextPara("nu", param.Number)
               ;
            string response = showApiRequest.post();

            ShowApiResponse<ShowApiLogisticTrackResponse> resultResponse = JsonConvert.DeserializeObject<ShowApiResponse<ShowApiLogisticTrackResponse>>(response);
            if(resultResponse == null) {
                result.IsSuccess = false;
                result.CustomData= "获取快递物流跟踪信息失败！";
                return result;
            }
            result.CustomData = resultResponse.Error;
            result.Data = resultResponse.Body;
            // Success here reflects only the outer reply code. ConvertResultData checks the body's
            // own fields afterwards and may still turn this into a failure.
            result.IsSuccess = resultResponse.Code == 0;
            result.ErrorCode = resultResponse.Body.Status;
            return result;
        }

        ResultData ConvertResultData(ResultData result) {
            if(result.IsSuccess && result.Data != null) {
                ShowApiLogisticTrackResponse Body = result.Data as ShowApiLogisticTrackResponse;
                // Entries are built only when RetCode is 0, Flag is set, DataSize is positive and
                // Data is present. Otherwise the outer success is overridden and the body's Msg
                // becomes the error text.
                if(Body.RetCode == 0 && Body.Flag && 0 < Body.DataSize && Body.Data != null) {
                    List<object> traceEntries = new List<object>();
                    foreach (DeliveryEntry item in Body.Data) {
                        // Each trace point's Time is split into a "yyyy-MM-dd" date, an
                        // abbreviated day name and an "HH:mm:ss" time. The day name follows the
                        // current thread culture.
                        traceEntries.Add(new {
                            AcceptTime = item.Time.ToString("yyyy-MM-dd"),
                            AcceptDayOfWeek = item.Time.ToString("ddd"),
                            AcceptTimeDespatch = item.Time.ToString("HH:mm:ss"),
                            AcceptStation = item.Context
                        });
                    }
                    // Replaces the service body with the flattened list, so callers of Tracking
                    // see anonymous entries rather than ShowApiLogisticTrackResponse.
                    result.Data = traceEntries;
                } else {
                    result.IsSuccess = false;
                    result.CustomData = Body.Msg;
                }
            }
            return result;
        }
        #endregion

    }
}
