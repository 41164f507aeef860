using System.Collections.Generic;

namespace BelmeLor
{
    /// <summary>
    /// 文档元素的通用接口
    /// </summary>
    /// <typeparam name="Element">元素的具体类型</typeparam>
    public interface IElement<Element>
    {
        /// <summary>
        /// 元素的标签名
        /// </summary>
        string TagName { get; set; }
        /// <summary>
        /// 元素内的文本内容
        /// </summary>
        string InnerText { get; set; }
        /// <summary>
        /// 元素的属性集
        /// </summary>
        Dictionary<string, string> Attributes { get; }
        /// <summary>
        /// 元素的子元素集合
        /// </summary>
        List<Element> Children { get; }
        /// <summary>
        /// 元素的父元素
        /// </summary>
        Element Parent { get; set; }
        /// <summary>
        /// 指示元素是否已经闭合
        /// </summary>
        bool IsClosed { get; set; }
        /// <summary>
        /// 按标签名获取子元素
        /// </summary>
        /// <param name="tag">子标签</param>
        /// <returns></returns>
        Element[] this[string tag] { get; }
    }
}
