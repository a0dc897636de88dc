namespace Framework
{
	/// <summary>
	/// RangeWindowBase类
	/// </summary>
	public class RangeWindowBase : WindowBase
	{
		/// <summary>
		/// 初始化 <see cref="RangeWindowBase"/> 的新实例类
		/// </summary>
		public RangeWindowBase()
			: base(false)
		{
		}

		/// <summary>
		///  重写资源字典键
		/// </summary>
		protected override string WindowStyleResourcesKey
		{
			get
			{
				// Selects the RangeWindowBase style from WindowStyle.xaml in place of the default
				// one.
				return "RangeWindowBase";
			}
		}
	}
}
