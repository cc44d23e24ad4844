namespace QuadaFen.Models
{
    /// <summary>
    /// PDF下载信息
    /// </summary>
    public class PdfDownload
    {
        /// <summary>
        /// 出版号
        /// </summary>
        public string PublicationNo { get; set; }

        /// <summary>
        /// 文件ID
        /// </summary>
        public string FileID { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        public string MachineModel { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// 文件保存路径
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        ///  文件id(电子说明书下载二级菜单)
        /// </summary>
        public long ContentID { get; set; }
        /// <summary>
        ///  语言（中文zh、英文en）
        /// </summary>
        public string Language { get; set; }
        /// <summary>
        /// F-故障诊断操作原理(01)、P-零件目录(02)、S-测试调整(03)、O-拆卸安装(04)、SP-组装拆解视频(04S)、C-电路原理图(05)、AS-适用机型及序号(06)、SB-技术通报(10)、GI-通用件(11)、OP-操作(12)、AD-附加信息(13)、E-电子基本原理系列(14)、IN-全球化设计(15)、RM-维修管理(17)、PT-保养保品手册(18)
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 传0(部件目录)，1(零件目录)
        /// </summary>
        public int Result { get; set; }

    }
}
