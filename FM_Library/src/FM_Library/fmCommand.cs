/*
 * Serializable record of a command: its id, code text, description and delivery channel, which
 * defaults to GPRS.
 */
using System;
using System.ComponentModel;

namespace FM_Library
{
   [Serializable]
    public class fmCommand{
        public long Uid;
        public string Code;
        public string Description;

        public fmCommandChannelEnum ChannelType = fmCommandChannelEnum.CC_GPRS;
    }
}
