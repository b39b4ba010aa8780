using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CallBlockApp.Res;
using System.IO.IsolatedStorage;
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.InteropServices;

namespace CallBlockApp
{
    [DataContract]
    public class CallBlockData : INotifyPropertyChanged
    {
        private string m_CallBlockName;
        private string m_CallBlockNum;
        private int m_CallBlockCriteria;
        private string m_strCallBlockCriteria;
        private bool m_bWant2delete;

        [DataMember]
        public string CALLBLOCKNAME
        {
            get { return m_CallBlockName; }
            set
            {
                m_CallBlockName = value;
                NotifyPropertyChanged("CALLBLOCKNAME");
            }
        }

        [DataMember]
        public string CALLBLOCKNUM
        {
            get { return m_CallBlockNum; }
            set
            {
                m_CallBlockNum = value;
                NotifyPropertyChanged("CALLBLOCKNUM");
            }
        }

        [DataMember]
        public int CALLBLOCKCRITERIA
        {
            get { return m_CallBlockCriteria; }
            set
            {
                m_CallBlockCriteria = value;
                if (m_CallBlockCriteria == (int)Criteria_t.CRITERIA_EXACTLYSAME)
                {
                    CALLBLOCKCRITERIASTRING = ResContainer.WP7_CALLBLK_CRITERIA_EXACTLYSAME;
                }
                else if (m_CallBlockCriteria == (int)Criteria_t.CRITERIA_ISINCLUDEDAT)
                {
                    CALLBLOCKCRITERIASTRING = ResContainer.WP7_CALLBLK_CRITERIA_STARTWITH;
                }
                else if (m_CallBlockCriteria == (int)Criteria_t.CRITERIA_CONTAINS)
                {
                    CALLBLOCKCRITERIASTRING = ResContainer.WP7_CALLBLK_CRITERIA_INCLUDES;
                }
                NotifyPropertyChanged("CALLBLOCKCRITERIA");
            }
        }

        [DataMember]
        public string CALLBLOCKCRITERIASTRING
        {
            get { return m_strCallBlockCriteria; }
            set
            {
                m_strCallBlockCriteria = value;
                NotifyPropertyChanged("CALLBLOCKCRITERIASTRING");
            }
        }

        [DataMember]
        public bool WANTTODELETE
        {
            get { return m_bWant2delete; }
            set
            {
                m_bWant2delete = value;
                NotifyPropertyChanged("WANTTODELETE");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [DataContract]
    public class CallBlockHistoryData : INotifyPropertyChanged
    {
        private string m_CallBlockName;
        private string m_CallBlockNum;
        private string m_DateTime;
        private string m_Details;

        [DataMember]
        public string HISTORYCALLBLOCKNAME
        {
            get { return m_CallBlockName; }
            set { m_CallBlockName = value; }
        }
        [DataMember]
        public string HISTORYCALLBLOCKNUM
        {
            get { return m_CallBlockNum; }
            set { m_CallBlockNum = value; }
        }
        [DataMember]
        public string HISTORYDATETIME
        {
            get { return m_DateTime; }
            set { m_DateTime = value; }
        }
        [DataMember]
        public string HISTORYDETAILS
        {
            get { return m_Details; }
            set { m_Details = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
