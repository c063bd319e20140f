/*
 * Records one sampling position, given as X, Y and Z in millimetres plus φ. It also records when
 * the point was sampled, whether it is to be run, its comment, its place in the list and the paths
 * of its measurement and analysis files. Copy overwrites every field from another point, and it
 * clears the paths when the source has none.
 */
using Zaltavio.Infrastructure.IO;
using System;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// サンプリング情報
    /// </summary>
    public class SamplingPoint
    {        
        /// <summary>
        /// X座標
        /// </summary>
        public double Xmm { get; set; }

        /// <summary>
        /// Y座標
        /// </summary>
        public double Ymm { get; set; }

        /// <summary>
        /// サンプリング実施日
        /// </summary>
        public DateTime SamplingDate { get; set; }

        /// <summary>
        /// 実施した測定の測定データファイルF/n
        /// </summary>
        public string MeasuredDataFilePath { get; set; }

        /// <summary>
        /// 実施した測定の解析結果データファイルF/n
        /// </summary>
        public string AnalysisResultFilePath { get; set; }

        /// <summary>
        /// サンプリング実施の有無
        /// </summary>
        public bool IsExecute { get; set; }

        /// <summary>
        /// Z座標
        /// </summary>
        public double Zmm { get; set; }
        
        /// <summary>
        /// φ座標
        /// </summary>
        public double Phi { get; set; }
        
        /// <summary>
        /// Sampling comment.
        /// </summary>
        public string Comment { get; set; }
        
        /// <summary>
        /// Order in the sampling list.
        /// </summary>
        public int OrderInList { get; set; }        

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public SamplingPoint()
        {
            // New points default to being executed. Every other field starts at its type's
            // default: 0, null, or DateTime.MinValue for SamplingDate.
            IsExecute = true;
        }
        
        /// <summary>
        /// 内容をコピーする
        /// </summary>
        /// <param name="src">コピー元</param>
        public void Copy(SamplingPoint src)
        {
            // A null source leaves every field unchanged.
            if (src == null)
            {
                return;
            }

            // Paths are copied when they are set and cleared when they are null, so the target
            // never keeps an old path of its own.
            if (src.MeasuredDataFilePath != null)
            {
                this.MeasuredDataFilePath = string.Copy(src.MeasuredDataFilePath);
            }
            else
            {
                this.MeasuredDataFilePath = null;
            }

            if (src.AnalysisResultFilePath != null)
            {
                this.AnalysisResultFilePath = string.Copy(src.AnalysisResultFilePath);
            }
            else
            {
                this.AnalysisResultFilePath = null;
            }

            // The value fields are copied directly. Comment is assigned by reference rather than
            // through string.Copy; because strings cannot change, both points simply read the same
            // text.
            this.Xmm = src.Xmm;
            this.Ymm = src.Ymm;
            this.SamplingDate = src.SamplingDate;
            this.IsExecute = src.IsExecute;
            this.Zmm = src.Zmm;
            this.Phi = src.Phi;
            this.Comment = src.Comment;
            this.OrderInList = src.OrderInList;
        }
    }
}
