namespace garvaNor
{
    /// <summary>
    /// 應用程式的參考殻層
    /// </summary>
    public class ssApp
    {
        /// <summary>
        /// 對其他應用程式的參考
        /// </summary>
        public static ssApplication oApp;
    }
}
