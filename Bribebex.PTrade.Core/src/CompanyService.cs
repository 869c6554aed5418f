/*
 * Chooses the ICompany implementation for a user by matching user.NodeType against a fixed chain
 * of node types. Each implementation is constructed with that user. A null user, or a node type
 * that is not listed, falls through to HSCompany. The class holds no state and is reached through
 * its Instance singleton.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 公司信息服务类
    /// </summary>
    public class CompanyService
    {
        /// <summary>
        /// 获取单例
        /// </summary>
        public static CompanyService Instance
        {
            // Returns the shared instance held by Singleton<CompanyService>, so every caller uses
            // the same object.
            get { return Singleton<CompanyService>.Instance; }
        }

        /// <summary>
        /// 获取公司实例
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public ICompany GetCompany(User user)
        {
            // A null user skips every comparison and reaches the fallback at the end, so HSCompany
            // is then constructed with null.
            if (user != null)
            {
                if (user.NodeType == NodeType.UST)
                {
                    return new USTCompany(user);
                }
                else if (user.NodeType == NodeType.JXKD)
                {
                    return new CALVORIACompany(user);
                }
                else if (user.NodeType == NodeType.CYLENO) //融柜
                {
                    return new CYLENOCompany(user);
                }
                else if (user.NodeType == NodeType.O32) //融柜
                {
                    return new O32Company(user);
                }
                else if (user.NodeType == NodeType.HTS)
                {
                    return new HTSCompany(user);
                }
                else if (user.NodeType == NodeType.JZ_UFX)
                {
                    return new JZ_UFXCompany(user);
                }
                else if (user.NodeType == NodeType.KCXP)  //融柜
                {
                    return new KCXPCompany(user);
                }
                else if (user.NodeType == NodeType.LDPUST)
                {
                    return new LDPUSTCompany(user);
                }
                else if (user.NodeType == NodeType.NORRAVEX)
                {
                    return new NORRAVEXCompany(user);
                }
                else if (user.NodeType == NodeType.ABOSS)
                {
                    return new ABOSSCompany(user);
                }
                else if (user.NodeType == NodeType.ABOSS5) //安波迷你
                {
                    return new ABOSS5Company(user);
                }
                else if (user.NodeType == NodeType.BELRALOR)
                {
                    return new BELRALORCompany(user);
                }
                else if (user.NodeType == NodeType.HTSMINI)
                {
                    return new HTSMINICompany(user);
                }
                else if (user.NodeType == NodeType.XTP)
                {
                    return new XTPCompany(user);
                }
                else if (user.NodeType == NodeType.TFATP)
                {
                    return new TFATPCompany(user);
                }
                else if (user.NodeType == NodeType.ATP)
                {
                    return new ATPCompany(user);
                }
                else if (user.NodeType == NodeType.HTFTS)
                {
                    return new HTFTSCompany(user);
                }
                else if (user.NodeType == NodeType.JZ_MI20)
                {
                    // The class built for JZ_MI20 is not named after that node type, so search by
                    // node type when changing this mapping.
                    return new KDMIDJZCompany(user);
                }
                else if (user.NodeType == NodeType.BRIRITOR)
                {
                    return new BRIRITORCompany(user);
                }
            }
            // Fallback for a null user and for any NodeType not matched above.
            return new HSCompany(user);
        }
    }
}
