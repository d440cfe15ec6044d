/*
 * Decides whether a changed object may be passed on to a user. A null object, or an object type
 * other than terminal or user object, gives false. Terminals require the user's parent group to
 * list the object's group; user objects pass if visible to all, otherwise by the same group test.
 * Any exception is reported and gives false.
 */
namespace FM_Library
{
    using System;

    [Serializable]
    public class fmUpdatedObjectsInfoClass
    {
        public fmUserActionTypeEnum ActionType;
        public object Object;
        public fmUserActionObjectTypeEnum ObjectType;

        public bool allowToAdd(fmUser user)
        {
            bool allowed = false;
            if (this.Object == null)
            {
                return allowed;
            }
            try
            {
                // The casts assume Object matches ObjectType; a mismatch throws and is caught
                // below, giving false.
                switch (this.ObjectType)
                {
                    case fmUserActionObjectTypeEnum.OT_Terminal:
                        allowed = this.checkTerminal(user, (fmObject) this.Object);
                        break;

                    case fmUserActionObjectTypeEnum.OT_UserObject:
                        allowed = this.checkUserObject(user, (UserObjectClass) this.Object);
                        break;
                }
            }
            catch (Exception exception)
            {
                fmServer.OnError(exception);
                allowed = false;
            }
            return allowed;
        }

        private bool checkTerminal(fmUser user, fmObject obj)
        {
            bool allowed = false;
            if (user.ParentGroup.GroupsId.Contains(obj.GroupId))
            {
                allowed = true;
            }
            return allowed;
        }

        private bool checkUserObject(fmUser user, UserObjectClass obj)
        {
            bool allowed = false;
            // Visibility to all grants access before any group check.
            if (obj.VisibleToAll)
            {
                return true;
            }
            if (user.ParentGroup.GroupsId.Contains(obj.GroupId))
            {
                allowed = true;
            }
            return allowed;
        }
    }
}
