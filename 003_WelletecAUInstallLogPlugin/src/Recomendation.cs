/*
 * Stores one recommendation as three string properties, a code, a text and a link, each backed by
 * its own private field with no checks or conversion. The class is partial and implements
 * INotifyPropertyChanged and IEquatable<Recomendation>, but the setters shown only assign their
 * field and raise no PropertyChanged event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welletec.AU.InstallLogPlugin
{
    public partial class Recomendation : INotifyPropertyChanged, IEquatable<Recomendation>
    {
        string m_recomendationcode;
        string m_recomendationtext;
        string m_recomendationlink;
        public string RecomendationCode
        {
            get
            {
                return this.m_recomendationcode;
            }
            set
            {
                this.m_recomendationcode = value;
            }
        }
        public string RecomendationText
        {
            get
            {
                return this.m_recomendationtext;
            }
            set
            {
                this.m_recomendationtext = value;
            }
        }
        public string RecomendationLink
        {
            get
            {
                return this.m_recomendationlink;
            }
            set
            {
                this.m_recomendationlink = value;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
