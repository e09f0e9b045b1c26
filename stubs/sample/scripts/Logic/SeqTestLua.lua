-- Sample main script of the sequencer test scene (stand-in for the game's scripts; the Player runs
-- it with --seq). The server folder holds it in the CryptUtils format; this is its plain source.
SeqTestLua = {}
local frames = 0

function SeqTestLua.Initialize()
	print("SeqTestLua: Initialize")
end

function SeqTestLua.Update()
	frames = frames + 1
end

function SeqTestLua.GetState()
	return frames >= 10
end

SeqModelSetterLua = {}
local models = 0

function SeqModelSetterLua.NPCIDNew(gameObject, npcId)
	models = models + 1
	print("SeqModelSetterLua: model " .. npcId)
	return "npc" .. npcId
end

function SeqModelSetterLua.IsLoadCompleteS()
	return models > 0
end

SquencerMgr = {}

function SquencerMgr.Play(no)
	print("SquencerMgr: play cutscene " .. no)
end

SeqSkeleton = {}

function SeqSkeleton.FireEvent(event, ...)
	print("SeqSkeleton: fire", ...)
	return true, "fired"
end

function SeqSkeleton.EndEvent(isFired, value)
	print("SeqSkeleton: end", isFired, value)
end
