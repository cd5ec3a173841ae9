-- Functions the windows' Lua strings call.

-- Loads a window's script on first use; every script of res/lua is loaded at start, so there is
-- nothing left to load.
function CheckLoadLua(name)
end

-- The battle attribute window: a long press on a hero's head shows that ball's name and
-- attributes, the release hides it.
CUIBattleAttr = {}

function CUIBattleAttr:OnHeadLook(idType)
    local id = math.floor(idType / 1000)
    ShowWindow("window_battleattribute", DataMgr.GetData("ball", id, "name") .. "  hp " .. DataMgr.GetData("ball", id, "hp")
        .. "  attack " .. DataMgr.GetData("ball", id, "attack") .. "  speed " .. DataMgr.GetData("ball", id, "speed"))
end

function CUIBattleAttr:OnHeadLookClose(idType)
    ShowWindow("window_battleattribute")
end
