/*
 * Plain holder that pairs a FrameworkElement with a Content string and a BtnContent string. Its
 * get/set properties do no checks and raise no notifications.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GALVAFEN.Utils
{
    public class GuidVo
    {
        private FrameworkElement uc;
        /// <summary>
        /// 用于显示当前说明的文字内容
        /// </summary>
        private String content;

        private String btncontent;

        /// <summary>
        /// Nothing validates Uc, so it may be null.
        /// </summary>
        public FrameworkElement Uc { get => uc; set => uc = value; }
        public string Content { get => content; set => content = value; }
        public string BtnContent { get => btncontent; set => btncontent = value; }
    }
}
