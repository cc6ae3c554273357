/*
 * Exposes the "OnlineUser" configuration section as typed, read-only properties: an on/off switch,
 * the cleanup timer's first delay and repeat period in milliseconds, and an idle timeout. The
 * range validators are applied by the configuration system when the section is read, so
 * out-of-range values are rejected there rather than in these getters.
 */
using System.Configuration;

namespace com.aspnet
{
    /// <summary>
    /// 这里使用了一个配置节类，还可以用一个可以序列化的类来保存配置信息，那样显得简洁一些。但是我希望配置的项目是比较少的，采用自定义配置节的好处是可以使用更丰富的设置，
    /// 比如设置字段为必填属性，字段值可以进行格式验证，而且有提示信息等等。
    /// </summary>
    public sealed class OnlineUserConfigSection : ConfigurationSection
    {
        /// <summary>
        /// 一个属性表示是否使用模块
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = false)]
        public bool Enabled
        {
            // Defaults to false, so the module stays off unless the attribute is set.
            get { return (bool)this["enabled"]; }
        }

        /// <summary>
        /// 计时器的执行周期，毫秒
        /// </summary>
        [ConfigurationProperty("period", DefaultValue = "10000", IsRequired = true, IsKey = false)]
        [LongValidator(MinValue = 1000, MaxValue = 1000000, ExcludeRange = false)]
        public long Period
        {
            // Accepted range is 1000 to 1000000 ms, that is, 1 second to about 16.7 minutes
            // between cleanup runs.
            get { return (long)this["period"]; }
        }

        /// <summary>
        /// 计时器执行的延迟，毫秒
        /// </summary>
        [ConfigurationProperty("dueTime", DefaultValue = "60000", IsRequired = true, IsKey = false)]
        [LongValidator(MinValue = 1000, MaxValue = 1000000, ExcludeRange = false)]
        public long DueTime
        {
            get { return (long)this["dueTime"]; }
        }

        /// <summary>
        /// 从配置文件里的毫秒改为秒为单位，细粒度太小了
        /// </summary>
        [ConfigurationProperty("timeout", DefaultValue = "10000", IsRequired = true, IsKey = false)]
        [IntegerValidator(MinValue = 1000, MaxValue = 1000000, ExcludeRange = false)]
        public int Timeout
        {
            // Integer division truncates to whole seconds: 10000 gives 10, 1500 gives 1, and the
            // 1000 minimum ensures at least 1.
            get { return (int)this["timeout"] / 1000; }
        }
    }
}
