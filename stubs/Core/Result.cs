// Stand-in for the product framework's Result chain (Welririx.Core); written for this project's stand-in host.
using System;
using System.Collections.Generic;

namespace Welririx.Core
{
    /// <summary>
    /// Severity of one message of a Result.
    /// </summary>
    public enum ResultSeverity
    {
        Information = 0,
        Warning = 1,
        Error = 2
    }

    /// <summary>
    /// One message carried by a Result.
    /// </summary>
    [Serializable]
    public class ResultMessage
    {
        public long Code;
        public ResultSeverity Severity;
        public string Text;
        public string Source;
        public Exception Exception;

        public override string ToString()
        {
            return Text + (Exception != null ? " (" + Exception.Message + ")" : "");
        }
    }

    /// <summary>
    /// Outcome of an operation. It is a success only while it carries no message; a load that
    /// found nothing sets IsNoDataFound and is still a success.
    /// </summary>
    [Serializable]
    public class Result
    {
        private readonly List<ResultMessage> m_Messages = new List<ResultMessage>();

        public Result()
        {
        }

        public Result(object p_Sender, long p_lCode, ResultSeverity p_Severity, string p_sMessage)
            : this(p_Sender, p_lCode, p_Severity, p_sMessage, null)
        {
        }

        public Result(object p_Sender, long p_lCode, ResultSeverity p_Severity, string p_sMessage, Exception p_Exception)
        {
            m_Messages.Add(new ResultMessage
            {
                Code = p_lCode,
                Severity = p_Severity,
                Text = p_sMessage,
                Source = p_Sender == null ? null : p_Sender.GetType().Name,
                Exception = p_Exception
            });
        }

        public Result(long p_lCode, ResultSeverity p_Severity, string p_sMessage)
            : this(null, p_lCode, p_Severity, p_sMessage, null)
        {
        }

        public Result(long p_lCode, ResultSeverity p_Severity, Exception p_Exception)
            : this(null, p_lCode, p_Severity, p_Exception == null ? "" : p_Exception.Message, p_Exception)
        {
        }

        /// <summary>A new, empty successful result.</summary>
        public static Result Success
        {
            get { return new Result(); }
        }

        /// <summary>A successful result of a load that found no row.</summary>
        public static Result NoDataFound
        {
            get { return new Result { IsNoDataFound = true }; }
        }

        public bool IsSuccess
        {
            get { return m_Messages.Count == 0; }
        }

        public bool IsNoDataFound { get; private set; }

        public IList<ResultMessage> Messages
        {
            get { return m_Messages.AsReadOnly(); }
        }

        public static Result operator +(Result p_Left, Result p_Right)
        {
            Result l_Result = new Result();
            foreach (Result l_Part in new[] { p_Left, p_Right })
            {
                if (l_Part != null)
                {
                    l_Result.m_Messages.AddRange(l_Part.m_Messages);
                    l_Result.IsNoDataFound |= l_Part.IsNoDataFound;
                }
            }
            return l_Result;
        }

        public override string ToString()
        {
            return string.Join("; ", m_Messages.ConvertAll(m => m.ToString()).ToArray());
        }
    }

    /// <summary>
    /// Raised where a Result cannot be returned, such as from an event handler.
    /// </summary>
    public class ResultException : Exception
    {
        public ResultException(Result p_Result)
            : base(p_Result == null ? "" : p_Result.ToString())
        {
            Result = p_Result;
        }

        public Result Result { get; private set; }
    }
}
