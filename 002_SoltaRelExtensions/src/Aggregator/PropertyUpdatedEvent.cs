using SoltaRel.Extensions.Models;
using PelroDor.Pdf.Wpf.Events;

namespace SoltaRel.Extensions.Aggregator
{
    /// <summary>
    /// 属性值更改事件
    /// </summary>
    public class PropertyUpdatedEvent : PubSubEvent<SettingsModel> { }
}
