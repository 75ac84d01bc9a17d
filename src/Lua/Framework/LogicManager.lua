-- Broadcasts logic messages to the listeners registered for them.
LogicMessageNames = ConstClass('LogicMessageNames', {
    ON_CAMERA_BEGIN = 'ON_CAMERA_BEGIN',
    ON_CAMERA_END = 'ON_CAMERA_END',
})

LogicManager = BaseClass()

function LogicManager:__init()
    self.listeners = {}
end

function LogicManager:GetInstance()
    if LogicManager.instance == nil then
        LogicManager.instance = LogicManager.New()
    end
    return LogicManager.instance
end

function LogicManager:AddListener(msg, func)
    self.listeners[msg] = self.listeners[msg] or {}
    table.insert(self.listeners[msg], func)
end

function LogicManager:Broadcast(msg, ...)
    Log('Broadcast', msg)
    for _, func in ipairs(self.listeners[msg] or {}) do
        func(...)
    end
end
