/*
 * Describes a user by login name, English and Chinese names and CWSID, with mobile and email. It
 * also holds a main dealer, a list of dealers, permission strings, and whether the user has logged
 * into the app. UserDealersResponse wraps it in AbstractResponse.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using QuadaFen.Api.Dto;

namespace QuadaFen.Api.Dto
{
    class UserDealersResponse : AbstractResponse<UserDealersDto>
    {

    }

    public class UserDealersDto
    {
        public string UserLoginName { get; set; }

        public string UserName_EN { get; set; }

        public string UserName_CN { get; set; }

        public string CWSID { get; set; }

        [DataMember(Name = "mainDealer", EmitDefaultValue = false)]
        public DealerDto MainDealer { get; set; }

        public IList<DealerDto> Dealers { get; set; }

        public string Mobile { get; set; }

        public string Email { get; set; }

        [DataMember(Name = "permissions", EmitDefaultValue = false)]
        public string[] Permissions { get; set; }

        [DataMember(Name = "haveLoggedApp", EmitDefaultValue = false)]
        public bool HaveLoggedApp { get; set; }
    }
}
